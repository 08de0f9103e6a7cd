/*
 * Holds the raw translation, metadata and word text of one word-form. Null translation or metadata
 * become empty strings, the word text is kept as given, and ToString joins them in that order.
 */
namespace IxriRel
{
    public class RawWordForm
    {
        public string Translation { get; set; }
        public string MetaData { get; set; }
        public string WordForm { get; set; }

        public RawWordForm(string translation, string metaData, string wordForm)
        {
            Translation = translation ?? string.Empty;
            MetaData = metaData ?? string.Empty;
            WordForm = wordForm;
        }

        public override string ToString()
        {
            return Translation + MetaData + WordForm;
        }

    }
}
