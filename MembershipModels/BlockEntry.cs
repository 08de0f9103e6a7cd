/*
 * Records one protobuf-persisted entry for a block of activity: the project, the activity and
 * resource, a packed date-range string, an enjoyment rating and notes. The date range is read back
 * through EntryDateRange.
 */
using ConversationBase;
using ProtoBuf;

namespace MembershipModels
{
    [ProtoContract]
    public class BlockEntry
    {
        public BlockEntry()
        {
            // Every new entry gets a fresh unique id; deserialization overwrites it with the
            // stored id through the private setter.
            Id = DataHelpers.GetUniqueId();
        }

        [ProtoMember(100)]
        public string ProjectId { get; set; }

        [ProtoMember(101)]
        public string DateRange { get; set; }

        [ProtoMember(102)]
        public ImmersionActivity Activity { get; set; }

        [ProtoMember(103)]
        public string ResourceId { get; set; }

        [ProtoMember(104)]
        public string Id { get; private set; }

        /// <summary>
        /// A blank DateRange gives a default range whose Start and End are both DateTime.MinValue;
        /// otherwise the fixed-layout string is parsed.
        /// </summary>
        public EntryDateRange GetDateRange
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(DateRange))
                {
                    return EntryDateRange.GetEntryDateRange(DateRange);
                }
                return new EntryDateRange();
            }
        }

        [ProtoMember(105)]
        public double EnjoymentRating { get; set; }

        [ProtoMember(106)]
        public string Note { get; set; }

        [ProtoMember(107)]
        public int RemovedMinutes { get; set; }

        [ProtoMember(108)]
        public string Comment { get; set; }

        /// <summary>
        /// Compared against PrepStepDone and PrepStepSkipped below.
        /// </summary>
        [ProtoMember(109)]
        public int PreparationStepCompleted { get; set; }

        public const int PrepStepDone = 1;
        public const int PrepStepSkipped = 2;

        /// <summary>
        /// Not persisted, so it is lost after a save and reload.
        /// </summary>
        [ProtoIgnore]
        public bool StraddlesBlocks { get; set; }

        /// <summary>
        /// Compared against the PracticeSatisfying constants below.
        /// </summary>
        [ProtoMember(110)]
        public int PracticeWasSatisfying { get; set; }
        public const int PracticeSatisfyingYes = 1;
        public const int PracticeSatisfyingNo = 2;
        public const int PracticeSatisfyingUnsure = 3;

        [ProtoIgnore]
        public int MinutesToGiveNextBlock { get; set; }
    }
}
