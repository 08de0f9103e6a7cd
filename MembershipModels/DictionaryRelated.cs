/*
 * Describes a versioned list of dictionary websites. For each site it holds the name, URL, suffix
 * and zoom, plus flags for whether the site is on, allows navigation, can launch a browser window
 * or is custom. Both types are marked serializable.
 */
namespace MembershipModels
{
    using System.Collections.Generic;

    [System.Serializable]
    public class DictionaryWebsites
    {
        public DictionaryWebsites()
        {
            Sites = new List<DictionaryWebsite>();
        }

        public List<DictionaryWebsite> Sites { get; set; }
        public string Version { get; set; }
    }

    [System.Serializable]
    public class DictionaryWebsite
    {
        public bool IsOn { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Suffix { get; set; }
        public bool AllowNavigation { get; set; }
        public bool CanLaunchBrowserWindow { get; set; }
        public bool IsCustomSite { get; set; }
        public int Zoom { get; set; }
    }
}
