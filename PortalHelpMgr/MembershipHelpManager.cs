/*
 * Opens topics in compiled HTML Help (.chm) files that sit in a folder given to the constructor,
 * using the Windows Forms Help class. Each topic enum holds the numeric topic IDs for one help
 * file. A Show…Topic method turns an enum value into an int with the matching HelpId overload and
 * passes it to ShowHelpFile. ShowHelpFile joins the stored folder with the name from
 * GetHelpFileName and asks Help to open that ID. The help files are always opened in Chm format;
 * the Pdf names are only returned by GetHelpFileName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace PortalHelpMgr
{
    /// <summary>
    /// Topic IDs for the flashcards help file. Members are not in numeric order, and only the
    /// numbers matter: changing a value changes which topic opens.
    /// </summary>
    public enum Hlp
    {
        Introduction = 0,
        Quickstartguide = 2,
        HowDoYouPlayPeriquete = 33,
        YourImmersionProject = 27,
        GettingStarted = 3,
        Systemrequirements = 4,
        Whatisfluency = 37,
        ImmersiveEnvironments = 25,

        HowtouseFlashcardsforSpanish = 6,
        CreatingDecks = 7,
        AddingCards = 8,
        AddingDefinitionsandExamples = 15,
        AddingHomonymCards = 22,
        ImportingwordsfromKindle = 9,
        MakeHighlightsandNotesinyourKind = 1,
        ExportyourKindleNotes = 5,
        ImporttheKindleDataintoRecogniti = 16,
        CreateCardsfromImportedData = 17,
        ImportMultipleTimes = 18,
        ImportingwordsfromSpanishVoices = 10,
        PlayingPeriquete = 11,
        ImportantlKeyShortcuts = 36,
        VoiceCoach = 38,

        Feedback = 14,
        LightBulbTips = 34,
        MessagesandStatus = 35,
        TipsandSuggestions = 29,
        SpeakingSpanish = 28,
        FluidRecognitionvsTranslation = 23,
        HowtoMeasureYourProgress = 19,
        FocusAttentionandEffort = 24,
        CoerciveStudy = 26,

        ToolsandOptions = 12,
        Options = 13,
        DeckSettings = 20,
        ManageDecks = 21,
        FindandEditaCard = 30,
        ApplicationDictionary = 31,
        WebDictionaries = 32,
    }

    /// <summary>
    /// Topic IDs for the voices help file, opened through ShowVoicesTopic.
    /// </summary>
    public enum HlpVoices
    {
        Introduction = 0,
        Welcome = 1,
        Whattoexpect = 20,
        Quickstartguide = 2,
        CreateanAccountandaccessourMainL = 29,
        GettingStarted = 3,
        Systemrequirements = 4,
        Gettinghelp = 5,
        SeventeenMinsaDaytoBecomeFluenti = 48,
        BeCurious = 7,
        SelectingaConversation = 8,
        ChooseaConversationfromthelist = 40,
        SearchforConversations = 41,
        PlayingaConversation = 9,
        Overview2 = 30,
        Playercontrols = 31,

        ViewVocabulary = 10,
        TranslationViewerStyles = 14,
        Styles = 16,
        SidebySideStyle = 39,
        InteractiveStyle = 17,
        GentleStyle = 37,
        SimultaneousStyle = 38,
        VoiceSynchronizedHighlighting = 13,
        ConversationalvsFormalSpanish = 49,
        Mistakes = 50,
        BridgetheGap = 51,
        VerbalSlips = 52,
        DisfluencyRepairs = 53,
        ColloquialVariants = 54,
        UsageNotes = 25,
        NonStandardUsage = 28,
        Idioms = 35,
        IndexCards = 42,

        CreateanaudioCD = 18,
        DownloadnewConversations = 19,
        Helpwithgrammar = 27,
        GetGrammarInformation = 46,
        SearchforGrammaticalElements = 45,
        Verbconjugations = 43,
        UnsupportedVerbTenses = 47,

        Othertools = 21,
        TheAudioClipTool = 22,
        Dictionary = 23,
        Findtext = 26,
        Options = 24,
        KeyShortcuts = 44,
    }

    /// <summary>
    /// Topic IDs for the Login help file. The numbering has gaps, such as 2.
    /// </summary>
    public enum HlpLogin
    {
        Introduction = 0,
        LogintoyourAccount = 1,
        GettingStarted = 3,
        Systemrequirements = 4,
        Gettinghelp = 5,
    }
    /// <summary>
    /// Topic IDs for the portal help file, which HelpFile.Pares also opens.
    /// </summary>
    public enum HlpPortal
    {
        Introduction = 0,
        QuickStartGuide = 1,
        WhenyoufirststartyourSpanishFlue = 2,
        HowtoUsethePortal = 6,
        FeedbackaboutyourProjectProgress = 7,
        DesignedImmersion = 3,
        Overview = 4,
        NativeFluency = 15,
        LearningIsAutomatic = 16,
        HowDoYouKnowYoureLearning = 17,
        TheGoalIsPracticalFluency = 18,
        YourTime = 20,
        DesignedImmersionOutline = 19,
        Definitions = 10,
        Activities = 11,
        MembershipApps = 12,
        HowtoUsethePortalApp = 5,
        ImmersionProjectActivityReport = 8,
        ImmersionProjectProgressReport = 9,
        ActivityFeedback = 14,
        Updates = 13,
        Apolinar = 21,
        Troubleshooting = 22,
        Microphone = 23,
        Apolinarflipsthewrongcard = 25,
        SpanishLanguagePack = 24,
        TheBackSideofanApolinarCard = 26
    }

    /// <summary>
    /// Topic IDs for the tutorial help file.
    /// </summary>
    public enum HlpTutorial
    {
        Introduction = 0,
        Quickstartguide = 1,
        HowdoestheTutorialwork = 2,
        GettingStarted1 = 6,
        Systemrequirements1 = 7,
        Fluency = 27,
        LevelsofFluency = 36,
        ImmersiveEnvironments = 25,
    }

    public class MembershipHelpManager
    {
        /// <summary>
        /// Set only in the constructor and combined with each file name. A null value makes
        /// Path.Combine throw when help is shown.
        /// </summary>
        private String ExecutableFolderPath { get; set; }

        public MembershipHelpManager(string exeFolderPath)
        {
            ExecutableFolderPath = exeFolderPath;
        }

        /// <summary>
        /// Membership is an alias with the value 0, so it opens the same file as Login. Pares has
        /// no topic enum of its own and shares the portal file name.
        /// </summary>
        public enum HelpFile
        {
            Login = 0,
            Portal,
            Flashcards,
            Tutorial,
            Voices,
            Pares,
            Membership = Login,
        }

        /// <summary>
        /// chm is an alias of Chm, so both give the same names.
        /// </summary>
        public enum HelpFileFormat
        {
            Chm = 0,
            Pdf,
            chm = Chm,
        }

        /// <summary>
        /// The outer switch picks the extension and the inner switch picks the file; the PDF names
        /// also differ by a ® mark. A value outside the handled cases, such as (HelpFile)99, breaks
        /// out of the switch and returns string.Empty.
        /// </summary>
        public static String GetHelpFileName(HelpFile helpFile, HelpFileFormat format = HelpFileFormat.Chm)
        {
            switch (format)
            {
                case HelpFileFormat.Chm:
                    switch (helpFile)
                    {
                        case HelpFile.Login:
                            return "DorreTor Spanish Fluency Membership Help.chm";
                        case HelpFile.Portal:
                        case HelpFile.Pares:
                            return "DorreTor Spanish Fluency Membership Portal Help.chm";
                        case HelpFile.Flashcards:
                            return "DorreTor Periquete for Spanish Help.chm";
                        case HelpFile.Tutorial:
                            return "DorreTor How to Learn Spanish Tutorial Help.chm";
                        case HelpFile.Voices:
                            return "DorreTor Spanish Voices Help.chm";
                    }
                    // Stops the Chm case from falling into Pdf, so an unmatched file reaches the
                    // empty-string return.
                    break;
                case HelpFileFormat.Pdf:
                    switch (helpFile)
                    {
                        case HelpFile.Login:
                            return "DorreTor® Spanish Fluency Membership Help.pdf";
                        case HelpFile.Portal:
                        case HelpFile.Pares:
                            return "DorreTor® Spanish Fluency Membership Portal Help.pdf";
                        case HelpFile.Flashcards:
                            return "DorreTor® Periquete for Spanish Help.pdf";
                        case HelpFile.Tutorial:
                            return "DorreTor® How to Learn Spanish Tutorial Help.pdf";
                        case HelpFile.Voices:
                            return "DorreTor® Spanish Voices Help.pdf";
                    }
                    break;
            }

            return string.Empty;
        }

        public void ShowHelpFileDefaultTopic(HelpFile helpFile)
        {
            // Omitting the format argument means the .chm name is always used here.
            var helpPath = System.IO.Path.Combine(ExecutableFolderPath, GetHelpFileName(helpFile));
            // No parent control is passed, and no topic is given, so the file opens at its default
            // page.
            Help.ShowHelp(null, helpPath);
        }

        public void ShowFlashcardTopic(Hlp helpTopic)
        {
            // Example: Hlp.CreatingDecks has the value 7, so HelpId returns 7 and the flashcards
            // file opens at topic "7".
            ShowHelpFile(HelpFile.Flashcards, HelpId(helpTopic));
        }
        public void ShowPortalTopic(HlpPortal helpTopic)
        {
            ShowHelpFile(HelpFile.Portal, HelpId(helpTopic));
        }
        public void ShowTutorialTopic(HlpTutorial helpTopic)
        {
            ShowHelpFile(HelpFile.Tutorial, HelpId(helpTopic));
        }
        public void ShowVoicesTopic(HlpVoices helpTopic)
        {
            ShowHelpFile(HelpFile.Voices, HelpId(helpTopic));
        }
        public void ShowLoginTopic(HlpLogin helpTopic)
        {
            ShowHelpFile(HelpFile.Login, HelpId(helpTopic));
        }
        /// <summary>
        /// All topic overloads end here, and callers may also pass a raw ID directly. Nothing
        /// checks that the ID exists in the chosen file.
        /// </summary>
        public void ShowHelpFile(HelpFile helpFile, int helpTopic)
        {
            var helpPath = System.IO.Path.Combine(ExecutableFolderPath, GetHelpFileName(helpFile));
            // Help.ShowHelp takes the topic as an object, so the number is passed as its decimal
            // text.
            string helpTopicID = helpTopic.ToString();
            // HelpNavigator.TopicId makes the viewer look up the numeric topic ID instead of a
            // page name.
            Help.ShowHelp(null, helpPath, HelpNavigator.TopicId, helpTopicID);
        }

        /// <summary>
        /// Each overload casts its enum to the underlying int. Overload resolution on the enum type
        /// keeps the IDs of each file apart, even when two files share a number, such as
        /// Introduction = 0.
        /// </summary>
        public static int HelpId(HlpLogin helpTopicId)
        {
            return (int)helpTopicId;
        }
        public static int HelpId(Hlp helpTopicId)
        {
            return (int)helpTopicId;
        }
        public static int HelpId(HlpPortal helpTopicId)
        {
            return (int)helpTopicId;
        }
        public static int HelpId(HlpTutorial helpTopicId)
        {
            return (int)helpTopicId;
        }
        public static int HelpId(HlpVoices helpTopicId)
        {
            return (int)helpTopicId;
        }
    }
}
