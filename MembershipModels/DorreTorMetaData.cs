/*
 * Holds version numbers, update locations and support contact details for several components as
 * plain strings. A new instance marks almost every field with the ValueNotSet marker, so a reader
 * can tell an unfilled value from a real one. SetDefaultValues then overwrites most of them with
 * built-in defaults.
 */
namespace MembershipModels
{
    public class DorreTorMetaData
    {
        /// <summary>
        /// Marker meaning no value has been supplied. The constructor writes it into every string
        /// property except TrackerBucket, which stays null.
        /// </summary>
        public const string ValueNotSet = "?";

        public DorreTorMetaData()
        {
            this.FlashcardsVersion = ValueNotSet;
            this.FlashcardsUpdateUri = ValueNotSet;

            this.TutorialVersion = ValueNotSet;
            this.TutorialUpdateUri = ValueNotSet;

            this.VoicesVersion = ValueNotSet;
            this.VoicesUpdateUri = ValueNotSet;

            this.NextPowsUri = ValueNotSet;
            this.CustomerServicePhone = ValueNotSet;
            this.CustomerServiceEmail = ValueNotSet;
            this.WebDictionariesVersion = ValueNotSet;

            this.TrackerVersion = ValueNotSet;
            this.TrackerUpdateUri = ValueNotSet;
        }
        public string FlashcardsVersion { get; set; }
        public string FlashcardsUpdateUri { get; set; }
        public string TutorialVersion { get; set; }
        public string TutorialUpdateUri { get; set; }
        public string VoicesVersion { get; set; }
        public string VoicesUpdateUri { get; set; }
        public string NextPowsUri { get; set; }
        public string CustomerServicePhone { get; set; }
        public string CustomerServiceEmail { get; set; }
        public string WebDictionariesVersion { get; set; }
        public string TrackerVersion { get; set; }
        public string TrackerUpdateUri { get; set; }
        public string TrackerBucket { get; set; }

        /// <summary>
        /// Fills in built-in defaults. WebDictionariesVersion is not touched, so after a fresh
        /// constructor it keeps the marker.
        /// </summary>
        public void SetDefaultValues()
        {
            this.TrackerVersion = "2.20.0.0";
            this.TrackerUpdateUri = "MembershipPortalSetup.exe";
            this.TrackerBucket = "dorretor-portal-installs";

            // The Flashcards, Tutorial and Voices pairs copy the tracker values, so the tracker
            // assignments must run first. All four components end up with the same version and
            // installer name.
            this.FlashcardsVersion = this.TrackerVersion;
            this.FlashcardsUpdateUri = this.TrackerUpdateUri;

            this.TutorialVersion = this.TrackerVersion;
            this.TutorialUpdateUri = this.TrackerUpdateUri;

            this.VoicesVersion = this.TrackerVersion;
            this.VoicesUpdateUri = this.TrackerUpdateUri;

            this.NextPowsUri = "https://webservice.example/";
            this.CustomerServiceEmail = "support@vendor.example";
            this.CustomerServicePhone = "1-800-555-0100";
        }
    }
}
