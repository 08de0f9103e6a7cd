namespace MembershipServicesClient
{

  /// <summary>
  /// These are keys for user-facing names; the member order sets their integer values.
  /// </summary>
  public enum UserFriendlyNameTags
  {
    UFNApplication,
    UFNApplicationMedium,
    UFNApplicationShort,
    UFNTutorial,
    UFNTutorialShort,
    UFNMembership,
    UFNMembershipShort,
    UFNMethod,
    UFNTracker,
    UFNFlashcards,
    UFNVoices,
    UFNVoiceCoach,
    UFNCompany,
    UFNActivitityReceptive,
    UFNActivityDyanmic,
    UFNApolinar,
    UFNQuinceTrozos,
    UFNLorreZo,
    UFNSonrie,
    UFNNaturalLearning,
    UFNPreciseStudy,
    UFNConsciousFocus,
    UFNPeriphery,
    UFNPeripheralPerceptions,
    UFNCreativeJournal,
    UFNCreativeJournalGeneral
  }
}
