namespace ConversationBase
{
    public class TextSearcherResult
    {
        /// <summary>
        /// This the index of the segmented answer that contains the match
        /// </summary>
        public int WordFormIndex { get; set; }

        /// <summary>
        /// This is the number of words that include the match's characters.
        /// Normally, this is a count of the words that were submitted for matching.
        /// However, a special case occurs when matching a wordFormIndex because a wordFormIndex is a single word,
        /// in which case the WordFormCount will be greater than one if the wordFormIndex was merged
        /// with previous and/or subsequent wordFormIndex
        /// </summary>        
        public int WordFormCount { get; set; }

        /// <summary>
        /// This the offset relative to the start of the conversation.Text where the search began
        /// </summary>
        public int MatchOffset { get; set; }

        /// <summary>
        /// This is the length of the match. Normally, this is the same length as the raw, unsegmented search item.
        /// </summary>
        public int MatchLength { get; set; }
    }
}
