/*
 * Names every kind of file the program reads or writes. These include audio formats (WMA, WAV,
 * Ogg), text and index files, editor and conversation metadata, user data such as history,
 * bookmarks and ratings, and a download zip package.
 */
namespace ConversationBase
{
    /// <summary>
    /// Members take implicit values from 0 upward in declaration order, so inserting or reordering
    /// a member renumbers every later member.
    /// </summary>
    public enum ConversationFileType
    {
        WMAFile,
        WAVFile,
        OggFile,
        SoundIndexFile,
        TextFile,
        EditorMetaFile,
        NonStandardUsageFile,
        IdiomLibrary,
        ConversationMetaData,
        GrammarCountFile,
        UsersConversationHistoryFile,
        ConversationBookmarkFile,
        ConversationIdiomFile,
        ConversationRatingsFile,
        ThemesFile,
        VoiceContactsFile,
        IndexCardsFile,
        AudioClipFile,
        ProgrammedLessonsFile,
        ConversationUsageFile, 
        ConversationsDescriptionsFile,
        FeaturesDescriptionsFile, 
        DownloadZipPackage, 
        VoiceContactsShortFile,
        ColloquialVariantsFile,
        UserTips,
        VoiceCoachDescriptionsFile        
    }
}
