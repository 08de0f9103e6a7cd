using System.Linq;

namespace ConversationBase {
    /// <summary>
    /// The search result from Grammar Searcher.
    /// </summary>
    public class GrammarSearcherResult {
        /// <summary>
        /// Gets or sets the result item.
        /// </summary>
        public GrammarSearchItem GrammarItem { get; set; }

        /// <summary>
        /// Gets or sets the word form index within the item where the result was found.
        /// </summary>
        public int WordFormIndex { get; set; }

        /// <summary>
        /// Gets or sets the count of words in the word form which matched the search.
        /// </summary>
        public int WordFormCount { get; set; }
    }
}
