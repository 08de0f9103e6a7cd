namespace ConversationBase
{
    /// <summary>
    /// Class extends the base to include text search results
    /// to be presented to the visualizer like so:
    /// prefixText_highlightedText_suffixText
    /// </summary>
    public class SearchResultTextSearchDetail : SearchResultDetail
    {
        /// <summary>
        /// The three parts are displayed in order, with HighlightedText emphasised.
        /// </summary>
        public string PrefixText { get; set; }
        public string HighlightedText { get; set; }
        public string SuffixText { get; set; }
    }
}
