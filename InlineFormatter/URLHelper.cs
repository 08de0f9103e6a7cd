/*
 * Keeps a registry of links keyed by target name and resolves targets against a configurable base
 * address. GetWebURL only builds a URLTranslator; callers store it through the indexer.
 */
using System;
using System.Collections.Generic;

namespace InlineFormatter
{
    public class URLHelper
    {
        public URLHelper()
        {
            _urls = new Dictionary<string, URLTranslator>();
        }

        /// <summary>
        /// The getter returns null for an unknown key. The setter replaces an existing entry only
        /// when its IsInternal flag matches; otherwise it throws ArgumentException naming both
        /// addresses.
        /// </summary>
        public URLTranslator this[string key]
        {
            get
            {
                if (_urls.ContainsKey(key))
                {
                    return _urls[key];
                }

                return null;
            }
            set
            {
                if (_urls.ContainsKey(key))
                {
                    if (value.IsInternal != _urls[key].IsInternal)
                    {
                        throw new ArgumentException("This key already exists: " + key + " (" + _urls[key].URL + ", " + value.URL + ").");
                    }

                    if (value.URL.Equals(_urls[key].URL, StringComparison.InvariantCulture))
                    {
                        // Allow this replacement. It's coming from an in-line formatter.
                    }
                }
                _urls[key] = value;
            }
        }

        private Dictionary<string, URLTranslator> _urls;

        public string BaseAddressForExternalLocations { get; set; }

        /// <summary>
        /// Standard URI resolution combines a relative location with the base address, while an
        /// absolute location replaces it. BaseAddressForExternalLocations must be set first.
        /// </summary>
        public URLTranslator GetWebURL(string location)
        {
            var uri = new Uri(new Uri(BaseAddressForExternalLocations), location);
            return new URLTranslator(location, uri.ToString());
        }

        /// <summary>
        /// After Close the dictionary is gone and the instance cannot be reused;
        /// SimpleInlineFormatter replaces UrlHelp only when it is null.
        /// </summary>
        public void Close()
        {
            _urls.Clear();
            _urls = null;
        }

        public void DumpData()
        {
            if (!DebugMode){return;}

            foreach (KeyValuePair<string, URLTranslator> kvp in _urls)
            {
            }
        }

        public bool DebugMode { get; set; }
    }
}
