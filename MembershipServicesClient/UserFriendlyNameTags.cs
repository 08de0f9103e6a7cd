/*
 * Attaches display text to each key through the EnumDisplayName attribute from ConversationBase.
 * The aliases at the end carry no attribute of their own; each one shares the integer value of its
 * UFN target.
 */
using ConversationBase;

namespace MembershipServicesClient
{

  /// <summary>
  /// These are keys for user-facing names; the member order sets their integer values.
  /// The UFN members carry the display names; the members after them name a UFN member.
  /// </summary>
  public enum UserFriendlyNameTags
  {
    /// <summary>
    /// The first member is 0 and each following UFN member adds one, so UFNAguaViva is 27.
    /// Inserting a member before it shifts its value and the values of all aliases that point to
    /// it.
    /// </summary>
    [EnumDisplayName("Spanish Fluency Prep")] UFNApplication,
    [EnumDisplayName("Fluency Prep")] UFNApplicationMedium,
    [EnumDisplayName("Prep")] UFNApplicationShort,
    [EnumDisplayName("How to Learn Spanish Tutorial")] UFNTutorial,
    [EnumDisplayName("Tutorial")] UFNTutorialShort,
    [EnumDisplayName("Spanish Fluency Membership")] UFNMembership,
    [EnumDisplayName("Membership")] UFNMembershipShort,
    [EnumDisplayName("DorreTor Method")] UFNMethod,
    [EnumDisplayName("Membership Portal")] UFNTracker,
    [EnumDisplayName("Periquete")] UFNFlashcards,
    [EnumDisplayName("Spanish Voices")] UFNVoices,
    [EnumDisplayName("Voice Coach")] UFNVoiceCoach,
    [EnumDisplayName("DorreTor")] UFNCompany,
    [EnumDisplayName("Receptive Activity")] UFNActivitityReceptive,
    [EnumDisplayName("Dynamic Activity")] UFNActivityDyanmic,
    [EnumDisplayName("Apolinar")] UFNApolinar,
    [EnumDisplayName("Quince Trozos")] UFNQuinceTrozos,
    [EnumDisplayName("LorreZo")] UFNLorreZo,
    [EnumDisplayName("Sonríe")] UFNSonrie,
    [EnumDisplayName("Natural Learning")] UFNNaturalLearning,
    [EnumDisplayName("Precise Study")] UFNPreciseStudy,
    [EnumDisplayName("Conscious Focus")] UFNConsciousFocus,
    [EnumDisplayName("Periphery")] UFNPeriphery,
    [EnumDisplayName("Peripheral Perceptions")] UFNPeripheralPerceptions,
    [EnumDisplayName("Creative Journal")] UFNCreativeJournal,
    /// <summary>
    /// Both Creative Journal members show the same text but stay distinct keys, 24 and 25.
    /// </summary>
    [EnumDisplayName("Creative Journal")] UFNCreativeJournalGeneral,
    [EnumDisplayName("Membership Activities")] UFNMembershipActivities,
    [EnumDisplayName("Agua Viva")] UFNAguaViva,

    /// <summary>
    /// An alias has the same value as its target, so Enum.ToString or Enum.GetName on that value
    /// may return either name. Code that looks up the attribute by name can therefore land on a
    /// member that has none.
    /// </summary>
    MembershipActivities = UFNMembershipActivities,
    AppMethod = UFNMethod,
    AppTutorial = UFNTutorial,
    AppTutorialShort = UFNTutorialShort,
    AppNameLong = UFNApplication,
    AppNameShort = UFNApplicationShort,
    AppNameMedium = UFNApplicationMedium,
    AppMembership = UFNMembership,
    AppMembershipShort = UFNMembershipShort,
    AppCompany = UFNCompany,
    FlashCards = UFNFlashcards,
    Voices = UFNVoices,
    NaturalLearning = UFNNaturalLearning,
    PreciseStudy = UFNPreciseStudy,
    VoicesPortal = UFNTracker,
    AppApolinar = UFNApolinar,
    AppAgua = UFNAguaViva,
    AppQuince = UFNQuinceTrozos,
    AppSonrie = UFNSonrie
  }
}
