/*
 * Holds one registered link: its lookup key, resolved absolute address, display text, and whether
 * it points inside the program. ToString yields the address.
 */
namespace InlineFormatter
{
    public class URLTranslator
    {
        public URLTranslator()
        {
            IsInternal = false;
        }

        public URLTranslator(string key, string url) : this()
        {
            Key = key;
            URL = url;
            Text = string.Empty;
        }

        public string Key { get; set; }
        public string URL { get; set; }
        public bool IsInternal { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return URL;
        }
    }
}
