/*
 * Keeps one learner's immersion project: a log of BlockEntry records, the resources used and the
 * project settings, all stored with protobuf and merged with an earlier copy through
 * IMergeableItem. The log is divided into blocks of BlockSize half-hours by walking Entries in
 * list order. The entry that finishes a block carries its overflow into the next block, and
 * EntryCompletesABlock writes that overflow onto the entry itself. Every block walk clears and
 * rewrites these fields on the shared BlockEntry objects, so ImmersionBlock.GetTime results depend
 * on the latest walk and on Entries being in date order. Rates and projected end dates are built
 * from the block counts and the date bounds of the log, and methods that change the lists set
 * IsModified.
 */
using ConversationBase;
using MembershipModels.Mergeables;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MembershipModels
{
    [ProtoContract]

    /// <summary>
    /// History:
    /// ========
    /// Version 10000   Now uses Protobuffer instead of Xml
    /// 
    /// </summary>
    public class ImmersionProject : IMergeableItem
    {
        /// <summary>
        /// First and Last use the list positions of the first and last entries, while Minimum and
        /// Maximum scan every entry.
        /// </summary>
        public enum BoundaryCondition
        {
            First,
            Last,
            Minimum,
            Maximum
        }

        /// <summary>
        /// BlockSize counts half-hours, and this constant converts it to minutes.
        /// </summary>
        private const int min_per_half_hour = 30;
        private const int default_block_commitment = 25;
        /// <summary>
        /// The number of hours in a week, used to turn calendar spans into weeks.
        /// </summary>
        private const int hours_per_week = 168;


        /// <summary>
        /// The number of blocks the learner aims for. The projection methods treat 0 as
        /// DefaultBlockCommitment, but the block walks and CoerceBlockIndex use the stored value as
        /// it is.
        /// </summary>
        [ProtoMember(140)]
        public int BlockCommitment { get; set; }
        [ProtoMember(141)]
        public List<BlockEntry> Entries { get; set; }
        [ProtoMember(142)]
        public bool Completed { get; set; }
        /// <summary>
        /// The setter is private, so only the accountId constructor and deserialization give Id a
        /// value; the parameterless constructor leaves it null.
        /// </summary>
        [ProtoMember(143)]
        public string Id { get; private set; }
        /// <summary>
        /// The block length in half-hours: a value of 50 means 1500 minutes, or 25 hours.
        /// </summary>
        [ProtoMember(144)]
        public int BlockSize { get; set; }
        [ProtoMember(145)]
        public DateTime Started { get; set; }
        /// <summary>
        /// Holds a year-month-day integer and is changed only through RecordLastLevelCheckReminder.
        /// </summary>
        [ProtoMember(146)]
        public int LastLevelCheckReminder { get; private set; }
        [ProtoMember(147)]
        public List<ImmersionResource> Resources { get; set; }
        [ProtoMember(148)]
        public int Level { get; set; }
        [ProtoMember(149)]
        public DateTime LastManagementReport { get; set; }


        [ProtoMember(1500)]
        public int ApolinarTimeWeighting { get; set; }  // Pref for ((read + listen) OR speak)
        [ProtoMember(1501)]
        public string PlannerData { get; set; }  // Json structure of assignments etc..
        [ProtoMember(1511)]
        public int NumWordsToCapturePerHalfHour { get; set; }  // Default is 12
        [ProtoMember(1513)]
        public List<string> RecalibrationData { get; set; }  


        #region >--ɸ   Constructors   ɸ--<

        /// <summary>
        /// The lists start empty and the settings take their defaults.
        /// </summary>
        public ImmersionProject()
        {
            Entries = new List<BlockEntry>();
            Resources = new List<ImmersionResource>();
            BlockCommitment = default_block_commitment;
            NumWordsToCapturePerHalfHour = DefaultNumWordsToCapturePerHalfHour;
            RecalibrationData = new List<string>();
        }

        /// <summary>
        /// The Id joins the account id to a fresh unique id, so two projects for the same account
        /// still differ.
        /// </summary>
        public ImmersionProject(string accountId)
            : this()
        {
            Id = accountId + DataHelpers.GetUniqueId();
        }

        #endregion

        #region >--ɸ   Properties and Setters    ɸ--<


        public static int DefaultBlockCommitment { get { return default_block_commitment; } }
        public const int DefaultNumWordsToCapturePerHalfHour = 12;

        /// <summary>
        /// Neither this field nor NeedsBackup is serialized, so both are false after a project is
        /// opened.
        /// </summary>
        [Obsolete]
        [ProtoIgnore]
        bool _isDirty;

        [ProtoIgnore]
        public string Filespec { get; set; }

        [ProtoMember(1502)]
        public int VersionNumber { get; set; }

        [ProtoMember(1503)]
        public bool IsModified { get; set; }


        /// <summary>
        /// IsDirty has no ProtoMember either. Setting it true also raises NeedsBackup, but setting
        /// it false leaves NeedsBackup unchanged.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (value)
                    NeedsBackup = true;
                _isDirty = value;
            }
        }

        [Obsolete]
        [ProtoIgnore]
        public bool NeedsBackup { get; set; }  //#### This is taking the place of IsDirty

        #endregion

        #region >--ɸ   Methods   ɸ--<

        /// <summary>
        /// Falls back to 12 words when the stored value is outside 1 to 39, scales by the
        /// half-hours watched and rounds up. With 12 words per half-hour, 45 minutes gives 1.5 × 12
        /// = 18 words and 40 minutes gives 16.
        /// </summary>
        public int GetRecommendedNumWordsToCapture(int minutesOfVideoViewed)
        {
            var numPerHalfHour = DefaultNumWordsToCapturePerHalfHour;
            if (NumWordsToCapturePerHalfHour > 0 && NumWordsToCapturePerHalfHour < 40)
                numPerHalfHour = NumWordsToCapturePerHalfHour;
            return (int)Math.Ceiling((double)minutesOfVideoViewed / min_per_half_hour * numPerHalfHour);
        }


        /// <summary>
        /// Orders entries by their end times. The block walks follow list order, so this order
        /// decides which entry finishes each block.
        /// </summary>
        public void SortByDate()
        {
            Entries.Sort((x, y) => DateTime.Compare(x.GetDateRange.End, y.GetDateRange.End));
            IsModified = true;
        }

        /// <summary>
        /// A value of 0 means today, written as an eight-digit integer of year, month and day; any
        /// other value is stored as given, without checks.
        /// </summary>
        public void RecordLastLevelCheckReminder(int date)
        {
            if (date == 0)
            {
                LastLevelCheckReminder = Convert.ToInt32(DateTime.Today.ToString("yyyyMMdd"));
            }
            else
            {
                LastLevelCheckReminder = date;
            }
        }


        /// <summary>
        /// Shows the block size in hours: BlockSize 5 becomes "2.5", and 0 gives an empty string.
        /// </summary>
        public string GetBlockSizeAsString()
        {
            if (BlockSize == 0)
                return string.Empty;
            return Math.Round((double)BlockSize / 2, 1).ToString();
        }


        /// <summary>
        /// Each listed activity is either Receptive or Dynamic. Any other value throws
        /// ArgumentException, which also reaches GetTotalActivityMinutes when activeActivitiesOnly
        /// is true.
        /// </summary>
        public ImmersionActivityType GetImmersionActivityType(ImmersionActivity activity)
        {
            switch (activity)
            {
                case ImmersionActivity.VideoUnderstand:
                case ImmersionActivity.VideoCorrelate:
                case ImmersionActivity.VideoActivate:
                case ImmersionActivity.Audio:
                case ImmersionActivity.Voices:
                case ImmersionActivity.Reading:
                case ImmersionActivity.LiveConversations:
                case ImmersionActivity.VideoHighlight:
                case ImmersionActivity.VideoUnderstandUseForeign:
                case ImmersionActivity.VideoUsingAudioOnly:
                    return ImmersionActivityType.Receptive;
                case ImmersionActivity.Periquete:
                case ImmersionActivity.VoiceCoachPractice:
                case ImmersionActivity.VideoImmerse:
                case ImmersionActivity.VideoTranscription:
                case ImmersionActivity.VoiceClips:
                case ImmersionActivity.Apolinar:
                case ImmersionActivity.QuinceTrozos:
                case ImmersionActivity.Aguaviva:
                case ImmersionActivity.Sonrie:
                case ImmersionActivity.FindWordMeanings:
                case ImmersionActivity.CreativeJournal:
                case ImmersionActivity.CreativeJournalSpeaking:
                    return ImmersionActivityType.Dynamic;
                default:
                    throw new ArgumentException();
            }
        }


        public int GetBlockSizeInMinutes()
        {
            return BlockSize * min_per_half_hour;
        }


        /// <summary>
        /// Entries are matched by Id only, so a second entry with the same Id is ignored even if
        /// its times differ. New entries are appended at the end, so SortByDate may be needed
        /// afterwards.
        /// </summary>
        public void AddBlockEntry(BlockEntry entry)
        {
            if (!FindEntry(entry.Id))
            {
                Entries.Add(entry);
                IsModified = true;
            }
        }


        /// <summary>
        /// Works like AddBlockEntry but reports whether the entry was added, which is how Merge
        /// detects changes.
        /// </summary>
        public bool AddEntryIfMissing(BlockEntry entry)
        {
            if (!FindEntry(entry.Id))
            {
                Entries.Add(entry);
                IsModified = true;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Each entry is rounded to whole minutes before it is added. When activeActivitiesOnly is
        /// true, only Dynamic activities count.
        /// </summary>
        public double GetTotalActivityMinutes(bool activeActivitiesOnly = false, DateTime start = default)
        {
            var totalMinutes = 0d;
            foreach (var entry in Entries)
            {
                if (!activeActivitiesOnly || (activeActivitiesOnly && GetImmersionActivityType(entry.Activity) == ImmersionActivityType.Dynamic))
                {
                    // A non-default start drops entries that begin on an earlier calendar day,
                    // while entries on the start day itself are kept whatever their time.
                    if (start != default(DateTime) && start.Date > entry.GetDateRange.Start.Date)
                        continue;
                    var minutes = Convert.ToInt32(entry.GetDateRange.GetTimeSpan().TotalMinutes);
                    totalMinutes += minutes;
                }
            }
            return totalMinutes;
        }


        /// <summary>
        /// Gives blocks per week for the span from the start of block startBlockIndex to the end of
        /// block endBlockIndex, with both indexes clamped inside GetEntriesForBlock. Each of those
        /// calls rewrites the straddle fields on the entries it walks.
        /// </summary>
        public double GetBlockRatePerWeek(int startBlockIndex, int endBlockIndex, double calendarWeeks = 0)
        {
            var start = GetEntriesForBlock(startBlockIndex).GetStart();
            // A start year below 2000 includes the default date that GetStart returns when the
            // block has no valid entries.
            if (start.Year < 2000)
                return 0;  // We have no real data

            // When the end block has no valid entry, GetEnd supplies the current time.
            var end = GetEntriesForBlock(endBlockIndex).GetEnd();
            var totalMinutes = 0d;
            foreach (var entry in Entries)
            {
                // The start bound compares dates, so every entry on the start day counts.
                if (start.Date <= entry.GetDateRange.Start.Date)
                {
                    // The full end time is compared with the entry's end date at midnight, so an
                    // entry that ends on the last day counts even if it ends later that day than
                    // end.
                    if (end >= entry.GetDateRange.End.Date)
                    {
                        var minutes = Convert.ToInt32(entry.GetDateRange.GetTimeSpan().TotalMinutes);
                        totalMinutes += minutes;
                    }
                }
            }

            var minutesPerBlock = GetBlockSizeInMinutes();
            // With 1500-minute blocks, 3000 minutes make 2 blocks, and over 336 hours, which is 2
            // weeks, the rate is 1.0 per week. Any non-zero calendarWeeks replaces the measured
            // span.
            var numBlocksCompleted = totalMinutes / minutesPerBlock;
            var totalHours = (end - start).TotalHours;


            if (calendarWeeks == 0)
                calendarWeeks = totalHours / hours_per_week;
            var blocksPerWeek = numBlocksCompleted / calendarWeeks;
            return blocksPerWeek;
        }


        /// <summary>
        /// Counts all activity types from the date of start onward, converts the minutes into
        /// blocks and divides by the weeks from start to the latest entry end, capped at now. With
        /// 1500-minute blocks, 4500 minutes make 3 blocks, and over 504 hours, which is 3 weeks,
        /// the rate is 1.0.
        /// </summary>
        public double GetProgressRate(DateTime start = default)
        {
            var totalWorkMinutes = GetTotalActivityMinutes(false, start);
            var minutesPerBlock = GetBlockSizeInMinutes();
            var numBlocksCompleted = totalWorkMinutes / minutesPerBlock;
            // When no start is given, the earliest entry start is used, and the minutes above were
            // counted without a date filter.
            if (start == default(DateTime))
                start = GetBoundaryDate(BoundaryCondition.Minimum);
            var end = GetBoundaryDate(BoundaryCondition.Maximum);
            // An entry ending in the future is cut back to now so that time not yet passed is not
            // counted as elapsed.
            if (DateTime.Now < end)
                end = DateTime.Now;
            var totalCalendarHours = (end - start).TotalHours;
            var weeks = totalCalendarHours / hours_per_week;
            var rate = numBlocksCompleted / weeks;
            return rate;
        }


        /// <summary>
        /// Hands the whole Entries list to EnjoymentRatingSummary.
        /// </summary>
        public EnjoymentRatingSummary GetEnjoymentRatingSummary()
        {
            return new EnjoymentRatingSummary(Entries);
        }


        /// <summary>
        /// Returns the maximum or minimum date within the entire program
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DateTime GetBoundaryDate(BoundaryCondition condition)
        {
            // With an empty log, every condition returns the current time.
            if (Entries.Count == 0)
                return DateTime.Now;

            switch (condition)
            {
                case BoundaryCondition.First:
                    return Entries[0].GetDateRange.Start;
                case BoundaryCondition.Last:
                    return Entries[Entries.Count - 1].GetDateRange.End;
                case BoundaryCondition.Minimum:
                    // The search starts a year ahead, so if every entry starts later than that,
                    // the year-ahead date is returned.
                    var minimum = DateTime.Now.AddYears(1);
                    foreach (var entry in Entries)
                    {
                        if (entry.GetDateRange.Start < minimum)
                            minimum = entry.GetDateRange.Start;
                    }
                    return minimum;
                case BoundaryCondition.Maximum:
                    // In the same way, if every entry ends before this fixed date in 1999, that
                    // date is returned.
                    var maximum = new DateTime(1999, 1, 1);
                    foreach (var entry in Entries)
                    {
                        if (entry.GetDateRange.End > maximum)
                            maximum = entry.GetDateRange.End;
                    }
                    return maximum;
            }
            // Only a value outside the four named conditions, cast from an integer, reaches this
            // line.
            return Entries[0].GetDateRange.Start;  // Just pick one if we got here
        }


        /// <summary>
        /// Predicts the number of days to reach the user's goal based on Started, if project not complete.
        /// Assumes 7 days per week, which is conservative.
        /// </summary>
        /// <returns></returns>
        public DateTime GetProjectedEnd(int throughBlockNumber = 0)
        {
            // The Projected End takes into account the average time taken to reach the blocks.  Some programs take
            // longer in the beginning to get comfortable with the process.
            var blockCommitment = BlockCommitment;
            // A call with no argument binds to the parameterless GetProjectedEnd overload, so this
            // version runs only when a block number is passed. A commitment of 0 falls back to the
            // default of 25.
            if (blockCommitment == 0)
                blockCommitment = ImmersionProject.DefaultBlockCommitment;
            if (throughBlockNumber <= 1)
            {
                // A missing start date is replaced by now and kept on the project without setting
                // IsModified. The result is then the commitment in weeks after that: 175 days for
                // 25 blocks.
                if (Started.Year < 2000)
                    Started = DateTime.Now;
                return Started.AddDays(blockCommitment * 7);
            }
            else
            {
                // The block number is capped at the last block of the commitment.
                if (throughBlockNumber > blockCommitment - 1)
                    throughBlockNumber = blockCommitment - 1;
                var end = GetEntriesForBlock(throughBlockNumber).GetEnd();
                CalculateMinutesForBlocksCompleted(throughBlockNumber);
                // throughBlockNumber is an index, so index 4 means 5 blocks are done.
                var numBlocksCompleted = (double)(throughBlockNumber + 1);
                var remainingBlocks = blockCommitment - numBlocksCompleted;

                var start = GetBoundaryDate(BoundaryCondition.Minimum);
                var calendarEnd = end;
                if (DateTime.Now < calendarEnd)
                    calendarEnd = DateTime.Now;
                var totalCalendarHours = (calendarEnd - start).TotalHours;
                var weeks = totalCalendarHours / hours_per_week;
                var rate = (double)numBlocksCompleted / weeks;

                // For example, 5 blocks over 1680 hours (10 weeks) is 0.5 blocks per week, so the
                // ratio is 2 weeks per block. With 20 blocks remaining that is 40 weeks, so the
                // date returned is end plus 280 days. The value named estimatedTotalDaysLeft is in
                // weeks, which is why it is multiplied by 7.
                var ratio = 1 / rate;
                var estimatedTotalDaysLeft = remainingBlocks * ratio;
                return end.AddDays(estimatedTotalDaysLeft * 7);
            }
        }


        /// <summary>
        /// Assumes 7 days per week, which is conservative
        /// </summary>
        /// <returns></returns>
        public DateTime GetProjectedEnd()
        {
            // Projects one week per remaining block from today, plus two days.
            var blockCommitment = BlockCommitment;
            if (blockCommitment == 0)
                blockCommitment = ImmersionProject.DefaultBlockCommitment;
            var limit = 4;
            // Fewer than six entries is treated as too little data, and the full commitment in
            // weeks from now is returned.
            if (Entries.Count < (limit + 2))
                return DateTime.Now.AddDays((blockCommitment * 7));
            else
            {
                int blockIndex;
                // With a commitment of 25 and 10 blocks done, the result is now plus 15 × 7 + 2 =
                // 107 days.
                var numBlocksCompleted = this.CalculateNumBlocksCompleted(out blockIndex);
                var remainingblocks = blockCommitment - numBlocksCompleted;
                if (remainingblocks < 1)
                    return DateTime.Now.AddDays(2); //#### Add a couple of days for wrapping things up
                else
                    return DateTime.Now.AddDays(((remainingblocks * 7) + 2)); //#### Add a couple of days for wrapping things up
            }
        }


        /// <summary>
        /// Returns 'False' if this resource already exists
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        public bool AddResource(ImmersionResource resource)
        {
            // A resource counts as a duplicate if its Id is already present, or if another
            // resource has the same type and exactly the same Name.
            if (!FindResource(resource.Id) && !IdenticalResourceExists(resource))
            {
                Resources.Add(resource);
                IsModified = true;
                return true;
            }
            return false;
        }

        private bool IdenticalResourceExists(ImmersionResource resource)
        {
            foreach (var item in Resources)
            {
                // Name.Equals is ordinal and case-sensitive, so names that differ only by case are
                // both kept. An existing resource with a null Name throws here.
                if (item.ResourceType == resource.ResourceType && item.Name.Equals(resource.Name))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching resource's name, or an empty string when there are no
        /// resources or no match.
        /// </summary>
        public string GetResourceName(string resourceId)
        {
            if (Resources == null || Resources.Count == 0)
                return string.Empty;
            foreach (var res in Resources)
            {
                if (res.Id.Equals(resourceId))
                    return res.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns 0 while the block is empty or still short of a full block. Otherwise it returns
        /// the whole days from the first entry's start to the last entry's end, with a minimum of
        /// 1.
        /// </summary>
        public int CalculateDaysToCompleteBlock(int blockIndex)
        {
            blockIndex = CoerceBlockIndex(blockIndex);
            var block = GetEntriesForBlock(blockIndex);
            if (block.Entries.Count == 0)
                return 0;
            var calculatedTotalMinutes = block.GetTime().TotalMinutes;
            var blockSizeInMinutes = GetBlockSizeInMinutes();
            // A shortfall of under about one minute is tolerated, because GetTime rounds each
            // entry to whole minutes.
            if (blockSizeInMinutes - calculatedTotalMinutes >= 1.0001)
                return 0;
            else
            {
                var start = block.Entries[0].GetDateRange.Start;
                var end = block.Entries[block.Entries.Count - 1].GetDateRange.End;
                var oneDayMs = 1000 * 60 * 60 * 24;
                // The 0.01 is subtracted before flooring: a span of 3 days 6 hours gives
                // floor(3.24) = 3, and a span of a few hours gives 0, which is raised to 1.
                var days = Convert.ToInt32(Math.Floor((end - start).TotalMilliseconds / oneDayMs - .01));
                if (days <= 0)
                    days = 1;  // We'll say it took at least 24 hours
                return days;
            }
        }


        /// <summary>
        /// Counts entries starting at or after start, wherever they sit in the list.
        /// </summary>
        public int CountEntriesStartingFrom(DateTime start)
        {
            var totalInRange = 0;

            foreach (var entry in Entries)
            {
                if (entry.GetDateRange.Start >= start)
                    totalInRange++;
            }

            return totalInRange;
        }


        /// <summary>
        /// The result is weeks per block, not blocks per week: 4 blocks finished 8 weeks after the
        /// first entry's start give 2.0. With fewer than 3 blocks completed, the result stays 1.0.
        /// </summary>
        public double CalculateBlockRate()
        {
            var blockRate = 1.0;  // Default value
            int currentBlockIndex;
            var numBlocksCompleted = this.CalculateNumBlocksCompleted(out currentBlockIndex);
            if (numBlocksCompleted < 3)
                return blockRate;  // Not enough data

            // First is the start of the first entry in list order, which is not necessarily the
            // earliest start.
            var start = this.GetBoundaryDate(BoundaryCondition.First);
            if (currentBlockIndex > 0)
            {
                // currentBlockIndex - 1 is the last finished block, and the end of its last entry
                // closes the measured span.
                var currentBlock = this.GetEntriesForBlock(currentBlockIndex - 1);
                if (currentBlock.Entries.Count > 0)
                {
                    var totalWeeks = (currentBlock.Entries[currentBlock.Entries.Count - 1].GetDateRange.End - start).TotalDays / 7;
                    blockRate = totalWeeks / numBlocksCompleted;
                    return blockRate;
                }
            }
            return blockRate;
        }


        /// <summary>
        /// Returns the number of whole blocks completed. Note that the current block may not be completed!
        /// </summary>
        /// <param name="currentBlockIndex"></param>
        /// <returns></returns>
        public int CalculateNumBlocksCompleted(out int currentBlockIndex)
        {
            // Uses the current BlockSize and BlockCommitment, and rewrites the straddle fields on
            // every entry it walks.
            var blockSizeInMinutes = GetBlockSizeInMinutes();
            return CountNumBlocksCompleted(blockSizeInMinutes, BlockCommitment, out currentBlockIndex);
        }


        /// <summary>
        /// Counts blocks only from entries that lie wholly within start to end and whose start and
        /// end years are after 2000, then adds the unfinished remainder as a fraction. With
        /// 1500-minute blocks, qualifying entries totalling 3900 minutes complete 2 blocks and
        /// leave 900, so the result is 2.6.
        /// </summary>
        public double CountNumBlocksCompleted(int blockSizeInMinutes, DateTime start, DateTime end)
        {

            var completed = 0;
            var blockMinutes = 0;

            foreach (var entry in Entries)
            {
                if (entry.GetDateRange.Start.Year <= 2000 || entry.GetDateRange.Start < start)
                    continue;
                if (entry.GetDateRange.End.Year <= 2000 || entry.GetDateRange.End > end)
                    continue;
                int entryMinutes;
                if (EntryCompletesABlock(entry, blockSizeInMinutes, ref blockMinutes, out entryMinutes))
                {
                    completed++;
                    blockMinutes = entry.MinutesToGiveNextBlock;
                }
            }
            //### For purposes of counting PARTIAL blocks (which makes our graphs less "jumpy"),
            //    we'll count any Straddle minutes.
            var partialBlock = 0d;
            if (blockMinutes > 0)
            {
                // The partial count could actually be more if there is no straddle,
                // but this allows us to count individual entries that are less than a block.
                // This has the effect of keeping the graph smoother and more realistic.
                partialBlock = (double)blockMinutes / blockSizeInMinutes;
            }

            return completed + partialBlock;
        }


        /// <summary>
        /// currentBlockIndex ends as the index of the block in progress, which equals the number
        /// completed. When the commitment is reached, the walk stops early and the index is set to
        /// the commitment's last block.
        /// </summary>
        private int CountNumBlocksCompleted(int blockSizeInMinutes, int blockCommitment, out int currentBlockIndex)
        {
            // Start with the first entry in the ImmersionProject List and count how many whole
            // Blocks are completed.  There could be many Straddles per entry.

            var completed = 0;
            var blockMinutes = 0;
            currentBlockIndex = 0;

            foreach (var entry in Entries)
            {
                int entryMinutes;
                if (EntryCompletesABlock(entry, blockSizeInMinutes, ref blockMinutes, out entryMinutes))
                {
                    completed++;
                    // The overflow of the finishing entry becomes the starting count of the next
                    // block.
                    blockMinutes = entry.MinutesToGiveNextBlock;
                    if (completed == blockCommitment)
                    {
                        currentBlockIndex = BlockCommitment - 1;
                        return completed;
                    }
                }
            }

            currentBlockIndex = completed;
            return completed;
        }


        /// <summary>
        /// Core step of every block walk. The entry's old straddle values are cleared, and its
        /// minutes are rounded and added to the running total. Reaching the block size marks the
        /// entry as straddling and stores the excess. With 1500-minute blocks, a running total of
        /// 1400 plus a 250-minute entry makes 1650, so the entry gives 150 to the next block and
        /// true is returned. The caller must reset blockMinutes to that excess itself. An exact fit
        /// leaves StraddlesBlocks true with 0 minutes to give.
        /// </summary>
        private bool EntryCompletesABlock(BlockEntry entry, int blockSizeInMinutes, ref int blockMinutes, out int entryMinutes)
        {
            ClearStraddle(entry);
            entryMinutes = Convert.ToInt32(entry.GetDateRange.GetTimeSpan().TotalMinutes);
            blockMinutes += entryMinutes;
            if (blockMinutes >= blockSizeInMinutes)
            {
                var straddle = blockMinutes - blockSizeInMinutes;
                entry.StraddlesBlocks = true;
                entry.MinutesToGiveNextBlock = straddle;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts blocks with a different block size, but leaves the entries' straddle fields set
        /// for that size until the next walk with the real size.
        /// </summary>
        public int GetHypotheticalBlockCount(int blockSizeInMinutes)
        {
            int currentBlockIndex;
            return CountNumBlocksCompleted(blockSizeInMinutes, BlockCommitment, out currentBlockIndex);
        }


        /// <summary>
        /// Coerces the index if it is outside the bounds of the number of blocks in the program
        /// </summary>
        /// <param name="blockIndex"></param>
        /// <returns></returns>
        private int CoerceBlockIndex(int blockIndex)
        {
            //#### Coerce
            if (blockIndex < 0)
                blockIndex = 0;
            else if (blockIndex > this.BlockCommitment - 1)
                blockIndex = this.BlockCommitment - 1;
            return blockIndex;
        }


        /// <summary>
        /// Walks the log up to the block at throughBlockIndex and returns the minutes gathered for
        /// it. When that block completes, the loop stops before the reset, so the value includes
        /// both the minutes carried in and the overflow. If the block is never reached, the value
        /// is the minutes of the unfinished block.
        /// </summary>
        private int CalculateMinutesForBlocksCompleted(int throughBlockIndex)
        {
            var completed = 0;
            var blockSizeInMinutes = GetBlockSizeInMinutes();
            var blockMinutes = 0;
            throughBlockIndex = CoerceBlockIndex(throughBlockIndex);

            foreach (var entry in Entries)
            {
                int entryMinutes;
                if (EntryCompletesABlock(entry, blockSizeInMinutes, ref blockMinutes, out entryMinutes))
                {
                    // The check comes before completed is incremented, so with index 0 the first
                    // completion stops the walk.
                    if (completed >= throughBlockIndex)
                        break;
                    completed++;
                    blockMinutes = entry.MinutesToGiveNextBlock;
                }
            }
            return blockMinutes;
        }


        private static void ClearStraddle(BlockEntry entry)
        {
            entry.StraddlesBlocks = false;
            entry.MinutesToGiveNextBlock = 0;
        }

        /// <summary>
        /// Builds the block at blockIndex by gathering entries until one completes a block. The
        /// entry that finished the previous block with overflow is placed first, because part of
        /// its time belongs here. With 1500-minute blocks, entries A of 1000, B of 700 (giving 200)
        /// and C of 1300 produce block 0 = A, B and block 1 = B, C.
        /// </summary>
        public ImmersionBlock GetEntriesForBlock(int blockIndex)
        {
            var blockEntries = new List<BlockEntry>();
            var entriesForBlock = new ImmersionBlock();

            //#### Coerce
            blockIndex = CoerceBlockIndex(blockIndex);

            //### Use current block size and current commitment
            var totalBlocksCompleted = 0;
            var blockSize = GetBlockSizeInMinutes();
            var blockMinutes = 0;
            BlockEntry straddleEntry = null;

            foreach (var entry in Entries)
            {
                blockEntries.Add(entry);
                int entryMinutes;
                if (EntryCompletesABlock(entry, blockSize, ref blockMinutes, out entryMinutes))
                {
                    // An exact fit is not treated as a straddle, so that entry is not repeated at
                    // the start of the next block.
                    if (entry.MinutesToGiveNextBlock == 0)
                        entry.StraddlesBlocks = false;

                    totalBlocksCompleted++;
                    blockMinutes = entry.MinutesToGiveNextBlock;

                    // The walk returns here, so entries after the requested block keep the
                    // straddle values from an earlier walk.
                    if (totalBlocksCompleted == blockIndex + 1)
                    {
                        //#### Adjoin straddle entry(s)
                        if (straddleEntry != null)
                            entriesForBlock.Entries.Add(straddleEntry);
                        entriesForBlock.Entries.AddRange(blockEntries);
                        return entriesForBlock;
                    }
                    else
                    {
                        // The finishing entry is remembered so it can head the next block.
                        straddleEntry = blockEntries[blockEntries.Count - 1];
                        if (!straddleEntry.StraddlesBlocks)
                            straddleEntry = null;  // Whole number block with no straddle.
                        blockEntries.Clear();
                    }
                }
            }
            //#### Adjoin straddle entry(s)
            if (straddleEntry != null && straddleEntry.MinutesToGiveNextBlock > 0)
                entriesForBlock.Entries.Add(straddleEntry);
            // If the requested block never completes, including any index past the current one,
            // the unfinished tail is returned. It is headed by the carried entry only when that
            // entry passes minutes on.
            entriesForBlock.Entries.AddRange(blockEntries);
            return entriesForBlock;
        }


        /// <summary>
        /// Any read failure returns null. Filespec is not serialized, so it is set from the path
        /// after loading.
        /// </summary>
        public static ImmersionProject Open(string filespec)
        {
            try
            {
                var ip = DataHelpers.ProtoBufOpen<ImmersionProject>(filespec);
                ip.Filespec = filespec;
                return ip;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region >--ɸ   Helper methods    ɸ--<

        /// <summary>
        /// A linear search by Id using ordinal comparison; an existing entry with a null Id throws.
        /// </summary>
        private bool FindEntry(string entryId)
        {
            foreach (var entry in Entries)
            {
                if (entry.Id.Equals(entryId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The same search over Resources.
        /// </summary>
        private bool FindResource(string resourceId)
        {
            foreach (var entry in Resources)
            {
                if (entry.Id.Equals(resourceId))
                    return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// A non-blank path replaces Filespec. A blank one reuses the stored path, and if none is
        /// stored an ApplicationException is thrown.
        /// </summary>
        public void Save(string filespec)
        {
            if (!string.IsNullOrWhiteSpace(filespec))
                Filespec = filespec;
            if (string.IsNullOrWhiteSpace(Filespec))
                throw new System.ApplicationException("Missing filespec: ImmersionProgram.Save()");

            DataHelpers.ProtoBufSave(Filespec, this);
        }


        //* Merging data from older versions of the program ------------
        // So, when a user using an old version of the program opens an IP, it saves to an older version.
        // This applies to both individual IPs and the index ImmersionPrograms.xpr.
        // BUT, an older version only saves what it can understand.  If a user upgrades the program, then
        // the only way to make sure we have a copy of the new data in the current version is to merge it
        // with the cloud backup.  This also protects us against loss of data in the new version if the user
        // goes back in time to the previous version.  If we can cover these cases, I think we've got an 
        // excellent chance at covering all the use cases we can anticipate.

        public void Merge(IMergeableItem earlier, out string message)
        {
            message = string.Empty;

            // The cast throws InvalidCastException for any other IMergeableItem type. A null
            // earlier changes nothing and leaves the message empty.
            var other = (ImmersionProject)earlier;
            var changesMade = false;

            if (other != null)
            {

                // Missing entries are found by Id, and the earlier copy's BlockEntry objects
                // themselves are appended at the end without re-sorting.
                foreach (var entry in other.Entries)
                {
                    if (this.AddEntryIfMissing(entry))  // New work version of the cloud backup 
                        changesMade = true;
                }

                // Resources go through AddResource, so any resource that matches by Id, or by type
                // and name, is skipped.
                foreach (var res in other.Resources)
                {
                    if (this.AddResource(res))  // New work version of the cloud backup 
                        changesMade = true;
                }

                // This only produces a warning; the BlockSize of this project is never changed.
                if (this.BlockSize != other.BlockSize)  // Don't allow an older version to overwrite a newer version
                {
                    message = "The Block Size of the local ImmersionProject is different than the Block Size " +
                        "of the Cloud Backup. You may need to manually adjust the Block Size (in 'Tools - Options')." +
                        Environment.NewLine + Environment.NewLine;
                }

                // The earlier copy's PlannerData is taken only when this one has none, so it never
                // replaces newer planner data.
                if (string.IsNullOrEmpty(this.PlannerData) && !string.IsNullOrEmpty(other.PlannerData))
                {
                    this.PlannerData = other.PlannerData;
                    changesMade = true;
                }

            }

            // The change note is appended after any block size warning.
            if (changesMade)
                message += "Some changes have been made to this Immersion Project from a backup in the Cloud. ";
        }

        public IMergeableItem MergeableItemDeserializer(string serializedData)
        {
            // A temp file is created each time and deleted afterwards. A decode failure returns
            // null.
            var basefilespec = Path.GetTempFileName();
            ImmersionProject ip = null;
            try
            {
                // The Base64 text is written to the temp file because Open takes a file path.
                DataHelpers.Base64DecodeToFile(serializedData, basefilespec);
                ip = ImmersionProject.Open(basefilespec);
            }
            catch (Exception) { }
            finally { File.Delete(basefilespec); }
            
            return ip;
        }

        public IMergeableItem MergeableItemFileDeserializer(string filespec)
        {
            ImmersionProject ip;
            if (File.Exists(filespec))
            {
                // Open returns null for an unreadable file, and so does this.
                ip = ImmersionProject.Open(filespec);
                if (ip != null) ip.Filespec = filespec;  //NotE: We don't save this since it doesn't propagate from cloud backup
            }
            else
            {
                // A missing file is not an error. A new, empty project is created, marked
                // modified, given the minimum transport version and saved to that path right away,
                // so the file exists afterwards. Because it comes from the parameterless
                // constructor, the new project has no Id.
                ip = new ImmersionProject();
                ip.Filespec = filespec;
                ip.IsModified = true;
                ip.VersionNumber = TransportPackage.MinimumVersionNumber;  // This deprecates the former Xml IPs as of Version 19.6
                ip.Save(ip.Filespec);
            }    
            return ip;
        }
    }
}
