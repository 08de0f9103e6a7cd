using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using ConversationBase;

namespace TorviTix
{
    /// <summary>
    /// Persisted with protobuf-net; members are keyed by their ProtoMember numbers, so a number
    /// must never be reused or changed once data has been saved.
    /// </summary>
    [ProtoContract]
    public class Card
    {
        public Card()
        {
            // Every new card gets a fresh Id; on load, protobuf-net overwrites it with the stored
            // value.
            Id = DataHelpers.GetUniqueId();
            // Starts empty so the counting and lookup methods below can read WordMeanings without
            // a null check.
            WordMeanings = new List<WordDefinition>();
        }

        #region Properties - persisted

        [ProtoMember(300)]
        public string Source { get; set; }

        [ProtoMember(301)]
        public int BoxIndex { get; set; }

        [ProtoMember(302)]
        public DateTime LastViewed { get; set; }

        [ProtoMember(303)]
        public TimeSpan LastViewInterval { get; set; }

        [ProtoMember(304)]
        public CardViewResult LastCardViewResult { get; set; }

        [ProtoMember(305)]
        public string Id { get; set; }

        [ProtoMember(306)]
        public string Text { get; set; }

        [ProtoMember(308)]
        public string Translation { get; set; }

        /// <summary>
        /// BoxOrder designates where a card falls in the box ordering sequence
        /// </summary>
        [ProtoMember(310)]
        public int BoxOrder { get; set; }

        [ProtoMember(311)]
        public CardType FlashcardType { get; set; }

        [ProtoMember(312)]
        public string ImageId { get; set; }

        /// <summary>
        /// Contains all word meanings of card and their example usages
        /// </summary>
        [ProtoMember(314)]
        public List<WordDefinition> WordMeanings { get; set; }

        [ProtoMember(315)]
        public int CardJustActivated { get; set; }

        /// <summary>
        /// This is true if The Flashcard Dictionary says the word which already has at least one definition
        /// is actually more than one word which it has a different definition for - that word is
        /// a homonym. Example, Germeinschpaft - the Flashcard Dictionary says this is a Grammar Term
        /// which means 'structure' but it is also a word with a different meaning, 'community'.
        /// </summary>
        [ProtoMember(316)]
        public bool IsHomonymCard { get; set; }

        [ProtoMember(317)]
        public bool ReachedLastRehearsalBox { get; set; }

        /// <summary>
        /// this is the date the first time the card was generated
        /// </summary>
        [ProtoMember(318)]
        public DateTime DateAdded { get; set; }

        /// <summary>
        /// This tracks how many time the card was played
        /// </summary>
        [ProtoMember(319)]
        public int UserGameCount { get; set; }

        /// <summary>
        /// Reports number of times pro game was played
        /// </summary>
        [ProtoMember(320)]
        public int ProGameCount { get; set; }

        /// <summary>
        /// Reports number of times false answer was hit
        /// </summary>
        [ProtoMember(321)]
        public int FalseAnswerCount { get; set; }

        [ProtoMember(322)]
        public int ArchiveIndex { get; set; }

        #endregion properties - persisted

        #region properties - not persisted

        /// <summary>
        /// Used only under review to flag if user clicked I Know or similar button to signify user knew the meaning of the card 
        /// </summary>
        [ProtoIgnore]
        public bool UserKnewCardMeaningInThisSession { get; set; }

        /// <summary>
        /// This is how the word or phrase was originally entered, the Text property might be adjusted based on the word's conjugation - Alt-Enter
        /// </summary>
        [ProtoIgnore]
        public string OriginalTextEntered { get; set; }

        /// <summary>
        /// DisplayText is title in Nav, Words and Terms, Bank Words and Terms, rehearse, review, and lookup, it adds a suffix to words which are homonyms
        /// A homonym is a word that is spelled the same with different meanings. This is not to be confused with a homophone which is
        /// words that sound the same and are different, as well as meanings.
        /// </summary>        
        public string DisplayText
        {
            get
            {
                if (IsHomonymCard) return Text + GetHomonymSuffix();
                return Text;
            }
        }

        /// <summary>
        /// Picks a short bit of text to tell homonym cards apart. An example that contains the
        /// card's own text wins, then the middle of the first non-blank example, then the " (...) "
        /// placeholder.
        /// </summary>
        private string GetHomonymSuffix()
        {
            var genericSuffix = " (...) ";
            var irrelevantSuffixIfPossible = string.Empty;
            foreach (var wd in WordMeanings)
            {
                foreach (var wd2 in wd.Examples)
                {
                    if (!string.IsNullOrWhiteSpace(wd2.Meaning))
                    {
                        // Remembers the first non-blank example as a fallback in case no example
                        // contains the card text.
                        if (string.IsNullOrWhiteSpace(irrelevantSuffixIfPossible)) irrelevantSuffixIfPossible = wd2.Meaning;
                        // Lower-cased on both sides so the match ignores case.
                        var pos = wd2.Meaning.ToLower().IndexOf(Text.ToLower());
                        if (pos >= 0)
                        {
                            var suffix = GetStringSegment(wd2.Meaning, pos);
                            if (!string.IsNullOrWhiteSpace(suffix)) return suffix;
                        }
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(irrelevantSuffixIfPossible))
            {
                // With no match, the segment is centred on the middle of the fallback example.
                var mid = irrelevantSuffixIfPossible.Length / 2;
                var suffix = GetStringSegment(irrelevantSuffixIfPossible, mid);
                if (!string.IsNullOrWhiteSpace(suffix)) return suffix;
            }
            return genericSuffix;
        }

        /// <summary>
        /// Text of 4 to 36 characters is returned whole. Longer text gives a window from pos-16 to
        /// pos+19, clamped to the string. For example, pos 50 in a 100-character string gives
        /// Substring(34, 36). Returns null when the window is shorter than 4 characters.
        /// </summary>
        private string GetStringSegment(string text, int pos)
        {
            // Text this length is returned whole, whatever pos is.
            if (text.Length >= 4 && text.Length <= 36) return " (" + text + ") ";

            int start = pos - 16;
            if (start < 0) start = 0;
            int end = pos + 19;
            if (end > text.Length - 1) end = text.Length - 1;
            var length = end - start + 1;
            if (length >= 4) return " (..." + text.Substring(start, length) + ") ";
            return null;
        }

        #endregion properties - not persisted

        #region methods

        /// <summary>
        /// This estimates the number of definitions the card contains - it returns the WordMeanings (count) OR
        /// the count of semi-colons if the first WordMeaning's Meaing property contains semi-colons
        /// </summary>
        public int GetDefinitionCountEstimate(bool countSemiColonsOnly = false)
        {
            // Several meanings are counted directly. With exactly one meaning, its
            // semicolon-separated parts are counted, so "a; b; c" gives 3. No meanings gives 0.
            if (!countSemiColonsOnly && WordMeanings.Count > 1) return WordMeanings.Count;
            // Reached with a single meaning whatever the flag, or when countSemiColonsOnly is set
            // and there is exactly one meaning.
            if (WordMeanings.Count == 1) return WordMeanings[0].Meaning.Count(f => f == ';') + 1;
            return 0;
        }

        public static bool IsWord(string text)
        {
            return (StringHelpers.IsWord(text));
        }

        /// <summary>
        /// The text argument is checked, not this card's Text; with the default null, the card's
        /// own contents are not looked at.
        /// </summary>
        public bool IsWordCard(string text = null)
        {
            return (IsWord(text));
        }

        public bool HasExamples()
        {
            return WordMeanings.Any(meaning => meaning.Examples.Count > 0);
        }

        public int DiscreteDefinitionsCount
        {
            get
            {
                int c = 0;
                // A meaning counts if either Meaning or AlternateMeaning has text.
                foreach (var wd in WordMeanings) if (!string.IsNullOrWhiteSpace(wd.Meaning) || !string.IsNullOrWhiteSpace(wd.AlternateMeaning)) c++;
                return c;
            }
        }

        /// <summary>
        /// GetDefinition returns the first definition of the Meaning or AlternateMeaning of the card
        /// </summary>
        /// <param name="alternateMeaning">Determines whether we return Meaning or AlternateMeaning</param>
        public string GetDefinition(bool alternateMeaning = false)
        {
            foreach (var wd in this.WordMeanings)
            {
                // When the alternate is asked for, Meaning is never looked at, even if no
                // alternate is found.
                if (alternateMeaning)
                {
                    if (string.IsNullOrWhiteSpace(wd.AlternateMeaning)) continue;
                    return wd.AlternateMeaning;
                }
                if (!string.IsNullOrWhiteSpace(wd.Meaning)) return wd.Meaning;
            }
            return string.Empty;
        }

        /// <summary>
        /// GetFirstExample returns the first WordDefinition Example Meaning or AlternateMeaning of the card
        /// </summary>
        /// <param name="getTranslation">Determines whether we return Meaning or AlternateMeaning</param>
        public string GetFirstExample(bool getTranslation = false)
        {
            foreach (var wd in this.WordMeanings)
            {
                foreach (var ex in wd.Examples)
                {
                    if (getTranslation)
                    {
                        if (string.IsNullOrWhiteSpace(ex.AlternateMeaning)) continue;
                        return ex.AlternateMeaning;
                    }
                    if (!string.IsNullOrWhiteSpace(ex.Meaning)) return ex.Meaning;
                }
            }
            return string.Empty;
        }

        #endregion methods

        public enum CardViewResult
        {
            Skipped,
            KnewMeaning,
            KnewPartialMeaning,
            MeaningNotKnown,
        }

        public enum CardType
        {
            WordCard,
            PhraseCard,
        }

        public override string ToString()
        {
            // This message opens with "[" and has no closing bracket.
            if (WordMeanings.Count == 0) return "[The card for '" + Text + "' has no definitions or examples yet.";
            var s = string.Empty;
            // Only the first two meanings are written out.
            for (var i = 0; i < WordMeanings.Count; i++)
            {
                s += WordMeanings[i].ToString() + Environment.NewLine;
                if (i == 1) break;
            }
            return s;
        }
    }
}
