/*
 * Holds one dictionary hit (the search string, the kind of result, the entry text, a
 * part-of-speech label and its translation) and converts between part-of-speech enum values, their
 * full English names and their short abbreviations. ToString prints Note entries differently from
 * word entries. The conversions are static and hold no state, so they can be used without an
 * instance.
 */
using System;
using TorviTix;

namespace IxtaTo
{

    #region Class - DictionaryResult

    public class DictionaryResult
    {
        public DictionaryResult(string searchString, DictionaryResultType resultType, string text, string partOfSpeech, string translation)
        {
            SearchString = searchString;
            ResultType   = resultType;
            Text         = text;
            PartOfSpeech = partOfSpeech;
            Translation  = translation;
        }

        public string               SearchString { get; set; }
        public DictionaryResultType ResultType   { get; set; }
        public string               Text         { get; set; }
        public string               PartOfSpeech { get; set; }
        public string               Translation  { get; set; }

        /// <summary>
        /// Matches the exact, case-sensitive English name. Anything else, including "noun" in lower
        /// case or null, leaves the result at None, because a switch on a null string matches no
        /// case.
        /// </summary>
        public static DictionaryResultType ConvertToPartOfSpeech(string item)
        {
            DictionaryResultType partOfSpeech = DictionaryResultType.None;

            switch (item)
            {
                case "Adjective":
                    partOfSpeech = DictionaryResultType.Adjective;
                    break;
                case "Adverb":
                    partOfSpeech = DictionaryResultType.Adverb;
                    break;
                case "Noun":
                    partOfSpeech = DictionaryResultType.Noun;
                    break;
                case "Pronoun":
                    partOfSpeech = DictionaryResultType.Pronoun;
                    break;
                case "Preposition":
                    partOfSpeech = DictionaryResultType.Preposition;
                    break;
                case "Verb":
                    partOfSpeech = DictionaryResultType.Verb;
                    break;
            }

            return partOfSpeech;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "v." and "n." are lower case while the others
        /// start with a capital letter. Any other text returns None.
        /// </summary>
        public static DictionaryResultType ConvertAbbreviationToPartOfSpeech(string abbreviation)
        {
            switch (abbreviation)
            {
                case "v.":
                    return DictionaryResultType.Verb;
                case "n.":
                    return DictionaryResultType.Noun;
                case "Adj.":
                    return DictionaryResultType.Adjective;
                case "Adv.":
                    return DictionaryResultType.Adverb;
                case "Prn.":
                    return DictionaryResultType.Pronoun;
                case "Prp.":
                    return DictionaryResultType.Preposition;
                default:
                    return DictionaryResultType.None;
            }
        }

        /// <summary>
        /// This is the reverse of ConvertAbbreviationToPartOfSpeech. Every value without an
        /// abbreviation, such as None or Note, gets "Oth.", and converting "Oth." back yields None,
        /// so such values do not survive a round trip.
        /// </summary>
        public static string ConvertPartOfSpeechToAbbreviation(DictionaryResultType partOfSpeech)
        {
            switch (partOfSpeech)
            {
                case DictionaryResultType.Verb:
                    return "v.";
                case DictionaryResultType.Noun:
                    return "n.";
                case DictionaryResultType.Adjective:
                    return "Adj.";
                case DictionaryResultType.Adverb:
                    return "Adv.";
                case DictionaryResultType.Pronoun:
                    return "Prn.";
                case DictionaryResultType.Preposition:
                    return "Prp.";
                default:
                    return "Oth.";
            }
        }

        public override string ToString()
        {
            // A Note shows only its Text on a new line. Other entries print "Text PartOfSpeech =
            // Translation" with nulls replaced by empty strings. For example, "casa", "n.",
            // "house" gives "casa n. = house", and a null PartOfSpeech gives "casa  = house" with
            // two spaces.
            return ResultType == DictionaryResultType.Note ? Environment.NewLine + Text : string.Format("{0} {1} = {2}", Text ?? string.Empty, PartOfSpeech ?? string.Empty, Translation ?? string.Empty);
        }
    }

    #endregion

}
