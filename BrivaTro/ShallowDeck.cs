/*
 * Holds a flashcard deck as a list of cards plus deck settings, all persisted by protobuf, and
 * loads a deck from a file. Cards can be looked up by id or drawn at random for a puzzle app. Both
 * drawing methods pick only distinct cards that have examples and stop after a fixed number of
 * draws. Because of that limit, they can return fewer cards than asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorviTix;
using ProtoBuf;
using ConversationBase;

namespace BrivaTro
{
    [ProtoContract]
    public class ShallowDeck
    {
        #region Properties - persisted

        [ProtoMember(201)]
        public List<Card> Cards { get; set; }

        [ProtoMember(203)]
        public int DayNumber { get; set; }

        [ProtoMember(204)]
        public Card.CardType DeckCardType { get; set; }

        [ProtoMember(205)]
        public DateTime DateOfLastShowSession { get; set; }

        [ProtoMember(207)]
        public int NumberOfCardsToAddToBox1 { get; set; }

        [ProtoMember(208)]
        public bool RehearseWithTimer { get; set; }

        [ProtoMember(209)]
        public int RehearseCardFrontTimerDelay { get; set; }

        [ProtoMember(210)]
        public int RehearseCardBackTimerDelay { get; set; }

        [ProtoMember(211)]
        public int BoxCount { get; set; }

        [ProtoMember(212)]
        public string LastBrowsedCardId { get; set; }

        /// <summary>
        /// The setter is private, so only protobuf deserialization or code in this class sets the
        /// version.
        /// </summary>
        [ProtoMember(213)]
        public int DeckVersion { get; private set; }

        [ProtoMember(214)]
        public bool CannotGrow { get; set; }
        
        [ProtoMember(215)]
        public int LastTrackerExportIndex { get; set; }

        [ProtoMember(216)]
        public bool IsOnHold { get; set; }

        #endregion

        #region Constructor

        public ShallowDeck()
        {
            // The list starts empty, so the lookup and drawing methods can read Cards.Count
            // without a null check.
            Cards = new List<Card>();
        }

        #endregion

        #region Methods

        public Card FindCardById(string id)
        {
            for (var i = 0; i < Cards.Count; i++)
            {
                // The id is trimmed and compared ignoring case, and the first match in list order
                // wins; null means no card matched.
                if (Cards[i].Id.Equals(id.Trim(), StringComparison.InvariantCultureIgnoreCase)) return Cards[i];
            }
            return null;
        }

        public List<Card> GetPhraseCardsForPuzzleApp(int count)
        {
            var result = new List<Card>();
            var rnd = new Random();
            int phraseCardHoard, runFrequency;

            // The deck size picks how many phrase cards to hand out and how often to hand any out.
            // For example, 30 cards gives 3 cards at odds of 1 in 2.
            if (Cards.Count <= 10)
            {
                phraseCardHoard = 1;
                runFrequency = 3; 
            }
            else if (Cards.Count <= 25)
            {
                phraseCardHoard = 2;
                runFrequency = 3; 
            }
            else if (Cards.Count <= 50)
            {
                phraseCardHoard = 3;
                runFrequency = 2; 
            }
            else if (Cards.Count <= 100)
            {
                phraseCardHoard = 4;
                runFrequency = 1; 
            }
            else if (Cards.Count <= 200)
            {
                phraseCardHoard = 5;
                runFrequency = 1; 
            }
            else
            {
                phraseCardHoard = 6;
                runFrequency = 1; 
            }

            // rnd.Next(0, n) is 0 with chance 1 in n, so decks of up to 25 cards return an empty
            // list on about two calls in three, and decks over 50 cards never skip.
            if (rnd.Next(0, runFrequency) != 0) return result;

            var phraseCount = phraseCardHoard;
            // The number handed out never exceeds the requested count; a count of 0 or less leaves
            // the loop unrun and returns an empty list.
            if (phraseCount > count) phraseCount = count;

            // Stops after 91 draws so a deck with too few cards that have examples cannot loop
            // forever. An empty deck gives an empty result.
            var safetyCounter = 0;
            while (result.Count < phraseCount && Cards.Count > 0)
            {
                var index = rnd.Next(0, Cards.Count);
                var card = Cards[index];
                if (card.HasExamples() && !result.Contains(card)) result.Add(card);
                safetyCounter++;
                if (safetyCounter > 90) break;
            }

            return result;
        }

        /// <summary>
        /// Loads up to count + 10 distinct cards that have examples, picked at random and limited
        /// to 91 draws; none from an empty deck. includePreviousSessions and randomSelection do not change the result.
        /// </summary>
        public List<Card> GetCardsForPuzzleApp(int count, bool includePreviousSessions = false, bool randomSelection = false)
        {
            var result = new List<Card>();
            var rnd = new Random();
            // Ten extra cards are loaded beyond the request, for example 15 cards for a count of
            // 5, unless the 91-draw limit stops the loop first.
            var loadCount = count + 10;            
            var safetyCounter = 0;

            while (result.Count < loadCount && Cards.Count > 0)
            {
                var index = rnd.Next(0, Cards.Count);
                var card = Cards[index];
                if (card.HasExamples() && !result.Contains(card)) result.Add(card);
                safetyCounter++;
                if (safetyCounter > 90) break;
            }

            return result;
        }

        /// <summary>
        /// Any exception while reading or deserializing the file returns null, so callers must
        /// check for null instead of catching.
        /// </summary>
        public static ShallowDeck Open(string filespec)
        {
            try
            {
                return DataHelpers.ProtoBufOpen<ShallowDeck>(filespec);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
