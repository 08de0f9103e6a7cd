using System;
using System.Linq;
using System.Windows;

namespace ConversationBase {
    /// <summary>
    /// Standard string and number formatting used for particular purposes
    /// through the application.
    /// </summary>
    public class FormatHelpers {
        private const string _settingsStringDelimiter = "|";

        /// <summary>
        /// Gives a DateTime in string format which can be arithmetically sorted, sortable.
        /// <param name="d">The DateTime to transform into sortable string format.</param>
        /// <return>A string containing the DateTime as a series of numbers split by - characters.</return>
        /// </summary>
        public static string GetSortableTimeString(DateTime d) {
            // The leading dot and the zero padding to fixed widths make ordinal string order
            // follow time order, as long as years stay at four digits.
            return String.Format(".{0}-{1:0#}-{2:0#}-{3:0#}-{4:0#}-{5:0#}-{6:0##}",
                d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second, d.Millisecond);
        }

        /// <summary>
        /// Returns a MM:SS type formatted string from a TimeSpan.
        /// <param name="position">The TimeSpan to format</param>
        /// <return>The formatted string</return>
        /// </summary>
        public static string FormatAudioPosition(TimeSpan position) {
            // Minutes come from TotalMinutes and do not wrap at 60, so 75 minutes 5 seconds gives
            // "75:05". Hours and fractions of a second are not shown.
            return String.Format("{0:00}:{1:00}",
                (int)position.TotalMinutes, position.Seconds);
        }

        /// <summary>
        /// Returns a MM:SS:xxx type fornatted string from a TimeSpan.
        /// <param name="position">The TimeSpan to format</param>
        /// <return>The formatted string</return>
        /// </summary>
        public static string FormatAudioPositionFine(TimeSpan position) {
            return String.Format("{0:00}:{1:00}.{2:000}",
                (int)position.TotalMinutes, position.Seconds, position.Milliseconds);
        }

        /// <summary>
        /// Formats the item string for exchange based with data packing by some external entity.
        /// <param name="partA">The name to prefix with.</param>
        /// <param name="partB">The value to seperate from the name.</param>
        /// <return>The formatted string</return>
        /// </summary>
        public static string FormatSettingsString(string partA, string partB) {
            // Neither part is escaped, so a partA containing "|" cannot be read back as a single
            // key.
            return partA + _settingsStringDelimiter + partB;
        }

        /// <summary>
        /// Parses the item into it's packed values as written to permanent record by some external system.
        /// <param name="str">The string to parse for data.</param>
        /// <return>The parsed out first and second parts of the key-delimited string.</return>
        /// </summary>
        public static string[] ParseSettingsString(string str) {
            // The result has one element more than there are "|" characters, so a value containing
            // "|" comes back split into extra parts.
            return str.Split(_settingsStringDelimiter.ToCharArray());
        }

        /// <summary>
        /// Reads the Key from the data comprised of Key and Value:
        /// often this is a database key for the data the Value holds onto.
        /// <param name="str">The string to parse for the key.</param>
        /// <return>The Key half of the packed string.</return>
        /// </summary>
        public static string ReadSettingsStringKey(string str) {
            return str.Split(_settingsStringDelimiter.ToCharArray())[0];
        }

        /// <summary>
        /// Reads the Value from the data comprised of Key and Value:
        /// this is often a user's data value which may be the Name or other
        /// textual description of a database item referenced by a Key.
        /// <param name="str">The string to parse for a Value.</param>
        /// <return>The Value half of the packed string.</return>
        /// </summary>
        public static string ReadSettingsStringValue(string str) {
            // A string with no delimiter has no second element, and this index throws.
            return str.Split(_settingsStringDelimiter.ToCharArray())[1];
        }
    }
}
