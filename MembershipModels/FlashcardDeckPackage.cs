/*
 * Carries the user id, deck name, backup version, computer name, an update stamp kept as a string,
 * and the deck version for one flashcard deck.
 */
namespace MembershipModels
{
    public class FlashcardDeckPackage
    {
        public string UserId { get; set; }
        public string DeckName { get; set; }
        public string BackupVersion { get; set; }
        public string ComputerName { get; set; }
        public string Updated { get; set; }
        public int DeckVersion { get; set; }
    }
}
