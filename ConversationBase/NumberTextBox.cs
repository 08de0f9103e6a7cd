/*
 * Keeps a text box to digits by rejecting typed text in the preview stage whenever any character
 * of it is not a digit.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ConversationBase {
    /// <summary>
    /// A TextBox that only allows numbers.
    /// </summary>
    public class NumberTextBox : TextBox {
        /// <summary>
        /// Handled is set before base runs, so a mix such as "4a" is rejected as a whole.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e) {
            e.Handled = !AreAllValidNumericChars(e.Text);
            base.OnPreviewTextInput(e);
        }

        private static bool AreAllValidNumericChars(string str) {
            // An empty string passes, since the loop never runs.
            bool ok = true;
            for (int i = 0, ie = str.Length; i < ie; ++i) {
                char ch = str[i];
                ok &= char.IsDigit(ch);
            }

            return ok;
        }
    }
}
