/*
 * Parsed translation text plus the number of word-forms it covers, defaulting to one word-form and
 * empty content.
 */
namespace IxriRel
{
    public class RawTranslationItem
    {
        public int WordFormCount { get; set; }
        public string Content { get; set; }

        public RawTranslationItem()
        {
            WordFormCount = 1;
            Content = string.Empty;
        }
    }
}
