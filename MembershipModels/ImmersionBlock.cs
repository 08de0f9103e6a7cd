/*
 * Groups the BlockEntry records that make up one block of immersion time, as assembled by
 * ImmersionProject.GetEntriesForBlock, and measures them: minutes worked, the earliest and latest
 * valid times, the calendar span and the gaps between entries. GetTime relies on the
 * StraddlesBlocks and MinutesToGiveNextBlock values that the project's block walk wrote onto the
 * entries, so an entry shared with a neighbouring block has its time split between the two blocks.
 * The earliest and latest searches skip entries whose start or end falls in or before the year
 * 2000. A block can also be written to and read from a file with protobuf.
 */
using ConversationBase;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MembershipModels
{
    [ProtoBuf.ProtoContract]
    public class ImmersionBlock
    {
        public ImmersionBlock()
        {
            Entries = new List<BlockEntry>();
        }

        [ProtoBuf.ProtoMember(170)]
        public List<BlockEntry> Entries { get; set; }


        #region >--ɸ   Methods   ɸ--<



        /// <summary>
        /// A straddling first entry was already counted by the previous block, so only the minutes
        /// it carries over count here. A straddling last entry hands its overflow to the next
        /// block. With 1500-minute blocks, entries of 1000 and 700 minutes, where the second
        /// carries 200 forward, give 1000 + (700 - 200) = 1500, and the next block, which starts
        /// with that same entry, counts it as 200. A lone straddling entry takes the first-entry
        /// branch.
        /// </summary>
        public TimeSpan GetTime()
        {
            int totalMinutes = 0;
            for (int blockIndex = 0; blockIndex < Entries.Count; blockIndex++)
            {
                var entry = Entries[blockIndex];
                // Each entry is rounded to whole minutes before it is added to the total.
                var minutesToCount = Convert.ToInt32(entry.GetDateRange.GetTimeSpan().TotalMinutes);
                if (blockIndex == 0 && entry.StraddlesBlocks)
                    minutesToCount = entry.MinutesToGiveNextBlock;
                else if (blockIndex == Entries.Count - 1 && entry.StraddlesBlocks)
                    minutesToCount -= entry.MinutesToGiveNextBlock;
                totalMinutes += minutesToCount;
            }
            return TimeSpan.FromMinutes(totalMinutes);
        }


        /// <summary>
        /// With no entry after the year 2000 this returns DateTime's default (year 1), which
        /// GetBlockRatePerWeek detects with its year-below-2000 test.
        /// </summary>
        public DateTime GetStart()
        {
            var earliest = GetEarliestBlockEntry();
            if (earliest == null)
                return default(DateTime);

            return earliest.GetDateRange.Start;
        }


        /// <summary>
        /// With no valid entry the end falls back to the current time rather than to a default
        /// date.
        /// </summary>
        public DateTime GetEnd()
        {
            var latest = GetLatestBlockEntry();
            if (latest == null)
                return DateTime.Now;

            return latest.GetDateRange.End;
        }


        

        /// <summary>
        /// A block with no entries is reported as day 1.
        /// </summary>
        public int BlockDayNumber(BlockEntry entry)
        {
            if (Entries.Count <= 0)
                return 1;

            var startBlock = Entries[0].GetDateRange.End;
            var endBlock = (entry == null) ? Entries[Entries.Count - 1].GetDateRange.End : entry.GetDateRange.End;
            endBlock = DateTime.Now;  //#### Use this to make sure the graph updates regardless of which day is the first showing
            // Because endBlock is replaced by the current time, the result is the number of whole
            // days from the first entry's end date to today, whichever entry is passed. A first
            // entry that ended three days ago gives 3, and one that ended today gives 0, which is
            // raised to 1.
            int dayNumber = (endBlock.Date - startBlock.Date).Days;
            if (dayNumber == 0)
                dayNumber = 1;

            return dayNumber;
        }


        /// <summary>
        /// An entry with an end after 2000 but a start in or before 2000 leaves earliest null, and
        /// then, as with no entries, the time is zero.
        /// </summary>
        public TimeSpan GetCalendarTime()
        {
            var earliest = GetEarliestBlockEntry();
            var latest = GetLatestBlockEntry();
            if (latest == null || earliest == null)
                return default(TimeSpan);

            // The earliest and latest may be different entries, so the span runs from the earliest
            // valid start to the latest valid end.
            return latest.GetDateRange.End - earliest.GetDateRange.Start;
        }


        /// <summary>
        /// Only neighbours in list order are compared, so entries need to be sorted by date first.
        /// Overlapping or touching entries give a gap of zero or less and are ignored.
        /// </summary>
        public int CalcCummulativePauseDays(out List<Tuple<DateTime, DateTime>> pauseDateRanges, int minDaysToCountAsPause = 4)
        {
            double minutesPerDay = 60 * 24;
            var cummulativeDays = 0;
            pauseDateRanges = new List<Tuple<DateTime, DateTime>>();
            for (var index = 1; index < Entries.Count; index++)
            {
                var entry = Entries[index];
                var prevEntry = Entries[index - 1];
                var timespan = (entry.GetDateRange.Start - prevEntry.GetDateRange.End).TotalMinutes;
                if (timespan > 0)
                {
                    // Gaps are truncated to whole days and must exceed minDaysToCountAsPause. With
                    // the default of 4, a gap of 5 days 2 hours counts as 5 days, while 4 days 23
                    // hours is ignored.
                    var days = Convert.ToInt32(Math.Truncate(timespan / minutesPerDay));
                    if (days > minDaysToCountAsPause)
                    {
                        // Each counted pause is recorded from the earlier entry's end to the later
                        // entry's start.
                        pauseDateRanges.Add(new Tuple<DateTime, DateTime>(prevEntry.GetDateRange.End, entry.GetDateRange.Start));
                        cummulativeDays += days;
                    }
                }
            }
            return cummulativeDays;
        }



        /// <summary>
        /// A blank path throws before anything is written.
        /// </summary>
        public void Save(string filespec)
        {
            if (string.IsNullOrWhiteSpace(filespec))
                throw new System.ApplicationException("Missing filespec: ImmersionBlock.Save()");

            DataHelpers.ProtoBufSave(filespec, this);
        }

        /// <summary>
        /// Any failure while reading, such as a missing or unreadable file, gives null instead of
        /// an exception.
        /// </summary>
        public static ImmersionBlock Open(string filespec)
        {
            try
            {
                return DataHelpers.ProtoBufOpen<ImmersionBlock>(filespec);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region >--ɸ   Helpers   ɸ--<
        
        private BlockEntry GetEarliestBlockEntry()
        {
            // Because the search starts ten years ahead, an entry starting further in the future
            // than that is never chosen. An equal start is skipped, so among ties the first entry
            // in list order is kept.
            var oldestDate = DateTime.Now.AddYears(10);
            BlockEntry currentEarliest = null;
            foreach (var entry in Entries)
            {
                if (entry.GetDateRange.Start.Year <= 2000)  //#### Exclude ranges that don't have force stop or quit data
                    continue;
                if (entry.GetDateRange.Start >= oldestDate)
                    continue;

                currentEarliest = entry;
                oldestDate = entry.GetDateRange.Start;
            }
            return currentEarliest;
        }


        private BlockEntry GetLatestBlockEntry()
        {
            // Because the search starts ten years back, an entry that ended before then is never
            // chosen. An equal end is not skipped, so among ties the last entry in list order
            // wins.
            var latestDate = DateTime.Now.AddYears(-10);
            BlockEntry currentLatest = null;
            foreach (var entry in Entries)
            {
                if (entry.GetDateRange.End.Year <= 2000)  //#### Exclude any immersion activity that doesn't have a Force Shutdown set!
                    continue;
                if (entry.GetDateRange.End < latestDate)
                    continue;

                currentLatest = entry;
                latestDate = entry.GetDateRange.End;
            }
            return currentLatest;
        }

        #endregion
    }
}
