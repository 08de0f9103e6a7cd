using System.Linq;
using System.Windows;

namespace ConversationBase {
    /// <summary>
    /// Specialized source file handler for the manual handling of file operations and
    /// UI feedback to the user.  This is a safety mechanism to keep you from losing
    /// all of your work or worse, corrupting your data because Toolbox has decided
    /// to replace it with fatally flawed data that was automatically launched from
    /// source control without your knowledge or permission.
    /// </summary>
    public class ManualSourceFileHandler : BaseSourceFileHandler {
        #region Overridden overloads

        /// <summary>
        /// Gives the user an opetunity to respond to the situation where the data file
        /// cannot be found
        /// </summary>
        public override void HandleFileMissing() {
            // In manual mode the user is only warned; no save is retried and the file is not
            // recreated.
            MessageBox.Show("Application data cannot be saved; the data file is missing: "
                + FilePath, "File Missing", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Gives the user an opetunity to respond to the situation where the data file
        /// cannot be saved
        /// </summary>
        public override void HandleFileNotEditable() {
            // The message directs the user to unlock the file by hand, because Checkout does
            // nothing in this handler.
            MessageBox.Show("Application data cannot be saved; the data file is read only.  "
                + "You may need to LOCK (Check-out) the folowing file " + FilePath,
                    "Read Only Mode", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        
        /// <summary>
        /// No resources need disposal
        /// </summary>
        public override void HandleDoneUsing() {
        }

        /// <summary>
        /// Gets whether or not the data file is currently owned by the local
        /// user; most likely checked-out from source control.
        /// </summary>
        public override bool IsFileCheckedOut { get; set; }

        /// <summary>
        /// Gets whether or not the file was saved during the current session.
        /// </summary>
        public override bool FileSavedDuringSession { get; set; }

        /// <summary>
        /// Take ownership of the data file; nothing is done in manual mode.
        /// </summary>
        public override void Checkout() {
        }

        /// <summary>
        /// Lose exclusive ownership of the data file; nothing is done in manual mode.
        /// </summary>
        public override void Checkin() {
        }

        /// <summary>
        /// Lose exclusive ownership of the data file and don't put the file in
        /// source control; nothing is done in manual mode.
        /// </summary>
        public override void AbandonChanges() {
        }

        #endregion
    }
}
