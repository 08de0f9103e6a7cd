/*
 * Records how one flashcard was added, with the card id, its word or phrase, start and end times
 * and an export flag, and turns the two times into a capped number of seconds.
 */
using System;
using ProtoBuf;
using TorviTix;

namespace BrivaTro
{
    [ProtoContract]
    public class FlashcardAdded
    {
        public const int MaxAllottedTimeInSecondsToAddCard = 140;

        [ProtoMember(760)]
        public string CardId { get; set; }

        [ProtoMember(761)]
        public string WordOrPhrase { get; set; }

        [ProtoMember(762)]
        public DateTime Start { get; set; }

        [ProtoMember(763)]
        public DateTime End { get; set; }

        [ProtoMember(764)]
        public bool ExportedToTracker { get; set; }

        public double GetSecondsToAdd()
        {
            // Returns 0 when Start is in year 2000 or earlier or End has an earlier year;
            // otherwise the duration is capped, so 200 seconds gives 140.
            if (Start.Year > 2000 && End.Year >= Start.Year)
            {
                var secs = (End - Start).TotalSeconds;
                if (secs > MaxAllottedTimeInSecondsToAddCard) return MaxAllottedTimeInSecondsToAddCard;
                return secs;
            }
            return 0;
        }
    }
}
