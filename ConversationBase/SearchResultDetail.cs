namespace ConversationBase
{
    /// <summary>
    /// These classes provide a way to pass on information about search results.
    /// </summary>
    public class SearchResultDetail
    {
        public string Description { get; set; }
        /// <summary>
        /// Number of hits described by this entry.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// ToString is the Description.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Description ?? string.Empty;
        }
    }
}
