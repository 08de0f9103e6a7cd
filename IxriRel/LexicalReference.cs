/*
 * Renders a reference as a metadata tag of word count, colon, function character and Id: three
 * words, 'x' and Id "7" give "3:x7"; no words give an empty string.
 */
namespace IxriRel
{
    public class LexicalReference : LexicalItem
    {
        public string Id { get; set; }

        public string ToString(char function)
        {
            var span = WordFormIndexes.Count;
            var spannedCount = span > 0 ? span.ToString() + ":" + function.ToString() : string.Empty;

            if (spannedCount.Length == 0) return string.Empty;

            return TextParserHelpers.MakeTag(spannedCount + (this.Id ?? string.Empty), TextTagType.MetaData);
        }
    }
}
