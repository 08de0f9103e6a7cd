using System.Windows;
using System.Windows.Documents;

namespace ConversationBase {
    /// <summary>
    /// Holds style information for an inline commonly used in conversations to reduce memory use.
    /// </summary>
    public class InlineStyleCache {
        /// <summary>
        /// Gets or sets the Style of the inline.
        /// </summary>
        public Style Style { get; set; }

        /// <summary>
        /// Gets or sets the Inline instance using this style.
        /// </summary>
        public Inline Inline { get; set; }

        /// <summary>
        /// Gets or sets the word form index where text using this inline starts.
        /// </summary>
        public int WordFormIndex { get; set; }
    }
}
