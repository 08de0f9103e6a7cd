/*
 * Four enums whose members take the integer values 0, 1, 2 and so on in declaration order, so
 * reordering or inserting a member changes the number behind every later member.
 */
namespace MembershipServicesClient
{
  public enum SharedFoldersTopLevel
  {
    Activations,
    CardImages,       
    Voices,
    Flashcards,
    Tutorial,
    Tracker,        
    VoiceCoach,
    Pares,
    Sound,
    LorreZo,
    Sonrie,      
    WebDictionaries,
    CreativeJournal,
    Ambience  
  }

  public enum SharedFoldersSubFolder
  {
    /// <summary>
    /// None is 0, which is also the value of an unassigned field of this enum type.
    /// </summary>
    None,
    Conversations,
    AppData, 
    Features,
    Images,
    Sound,
    Text,
    Downloader,
    Videos
  }


  public enum MembershipOperatingMode
  {
    None,
    Guest,
    Tutorial,
    ActiveMember,
  }

  public enum MembershipDesktopLocation
  {
    Flashcards,
    Tutorial,
    Voices,  
    Tracker,
    ProjectTracker,
    Pares,
    Activations,
    LorreZo,
    Sonrie,
    WebDictionaries,
    CreativeJournalEditor,
    SpanishFluencyPrep
  }
}
