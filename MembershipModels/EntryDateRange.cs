/*
 * Converts between a start time plus a whole number of minutes and a fixed-layout string. The
 * string holds 19 characters of sortable date-time, then 3 digits of minutes, then one flag
 * letter: "r" for real time and "b" for a time span. GetDateRange and ToString write the string;
 * GetEntryDateRange and the string constructor read it.
 */
using System;

namespace MembershipModels
{
    public class EntryDateRange
    {
        #region Constructor

        public EntryDateRange()
        {
        }

        /// <summary>
        /// Parses the string and copies the three fields; a malformed string throws from the
        /// parser.
        /// </summary>
        public EntryDateRange(string dateRange)
        {
            var o = GetEntryDateRange(dateRange);
            Start = o.Start;
            End = o.End;
            EnteredInRealTime = o.EnteredInRealTime;
        }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public bool EnteredInRealTime { get; set; }

        private const string _flagEnteredAsTimeSpan = "b";
        private const string _flagEnteredInRealTime = "r";

        #endregion

        #region Methods

        public TimeSpan GetTimeSpan()
        {
            return End - Start;
        }

        public static string GetDateRange(DateTime dt, int minutes, bool enteredAsTimeSpan)
        {
            // The minutes are padded to at least three digits; the parser reads exactly three, so
            // the round trip holds for 0 to 999 minutes.
            var result = dt.ToString("s") + minutes.ToString().PadLeft(3, '0') + (enteredAsTimeSpan ? _flagEnteredAsTimeSpan : _flagEnteredInRealTime); //please note s is date/time w/ sortable format
            return result;
        }

        public static EntryDateRange GetEntryDateRange(string dateRange)
        {
            var e = new EntryDateRange();
            // Reads fixed positions, so the string needs at least 23 characters; any flag other
            // than "r" means EnteredInRealTime is false.
            var s = dateRange.Substring(0, 19);
            e.Start = DateTime.Parse(s);
            var minutes = int.Parse(dateRange.Substring(19, 3));
            e.End = e.Start.AddMinutes(minutes);
            var isRealFlag = dateRange.Substring(22, 1);
            e.EnteredInRealTime = isRealFlag.Equals(_flagEnteredInRealTime);
            return e;
        }

        public override string ToString()
        {
            // Partial minutes are cut off, so a span of 90.9 minutes is written as "090".
            var minutes = (int)((this.End - this.Start).TotalMinutes);
            return GetDateRange(this.Start, minutes, !this.EnteredInRealTime);
        }

        #endregion
    }
}
