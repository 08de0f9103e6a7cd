/*
 * Holds a word-form split into leading punctuation, the word and trailing punctuation, all
 * starting empty, and ToString joins them back together.
 */
namespace IxriRel
{
    public class ParsedWordForm
    {
        public string PrefixPunctuation { get; set; }
        public string WordFormText { get; set; }
        public string SuffixPunctuation { get; set; }

        /// <summary>
        /// Finds the first occurrence of the word in the joined string, so a one-character prefix
        /// gives 1.
        /// </summary>
        public int OffsetToWordFormText { get { return ToString().IndexOf(WordFormText); } }
        public int WordFormTextLength { get { return WordFormText.Length; } }

        public ParsedWordForm()
        {
            PrefixPunctuation = string.Empty;
            WordFormText = string.Empty;
            SuffixPunctuation = string.Empty;
        }

        public override string ToString()
        {
            return PrefixPunctuation + WordFormText + SuffixPunctuation;
        }

    }
}
