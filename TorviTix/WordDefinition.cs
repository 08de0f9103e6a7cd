/*
 * Stores a word's meaning and an alternate meaning, with example usages kept as nested
 * WordDefinition objects whose IsExample is set, all persisted by protobuf. Static helpers read
 * and write the first definition or example without the caller checking for null. Instance checks
 * match meanings loosely by case-insensitive containment, or decide whether an entry is empty or
 * an orphaned example, looking recursively into its examples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using ConversationBase;

namespace TorviTix
{
    [ProtoContract]
    public class WordDefinition
    {
        public WordDefinition()
        {
            // Examples start empty and PartOfSpeech starts as Other, so readers can use
            // Examples.Count straight away.
            Examples = new List<WordDefinition>();
            PartOfSpeech = DictionaryResultType.Other;
        }

        [ProtoIgnore]
        public bool Include { get; set; }

        [ProtoMember(387)]
        public string Term { get; set; }

        [ProtoMember(388)]
        public bool IsExample { get; set; }

        [ProtoMember(389)]
        public string Meaning { get; set; }

        [ProtoMember(390)]
        public string AlternateMeaning { get; set; }

        [ProtoMember(391)]
        public List<WordDefinition> Examples { get; set; }

        /// <summary>
        /// IsRequired makes protobuf write the value even when it equals the enum's default.
        /// </summary>
        [ProtoMember(392, IsRequired = true)]
        public DictionaryResultType PartOfSpeech { get; set; }

        [ProtoIgnore]
        public string Reference { get; set; }

        [ProtoIgnore]
        public string Tag { get; set; }

        /// <summary>
        /// Matches when either text contains the other, ignoring case, not only on equality.
        /// </summary>
        public bool ContainsMeaning(string meaning)
        {
            if (StringsAreRoughlyEqual(Meaning, meaning)) return true;
            return false;
        }

        public bool ExamplesContainMeaning(string meaning)
        {
            foreach (var wd in Examples)
            {
                if (StringsAreRoughlyEqual(wd.Meaning, meaning)) return true;
            }
            return false;
        }

        /// <summary>
        /// Requires a non-example definition whose first example is flagged IsExample and has at
        /// least two space-separated words: "Guten Tag" passes and "Hallo" fails.
        /// </summary>
        public static bool HasValidExample(WordDefinition wd)
        {
            if (wd == null) return false;
            if (wd.Examples.Count == 0) return false;
            if (wd.IsExample) return false;
            if (!wd.Examples[0].IsExample) return false;
            if (string.IsNullOrWhiteSpace(wd.Examples[0].Meaning)) return false;
            var splitted = wd.Examples[0].Meaning.Trim().Split(' ');
            if (splitted.Length <= 1) return false;
            return true;
        }

        /// <summary>
        /// Null or empty input never matches. For example, "run" and "Running" match because the
        /// lowercase "running" contains "run".
        /// </summary>
        public static bool StringsAreRoughlyEqual(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b)) return false;
            if (a.Equals(b, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (a.ToLower().Contains(b.ToLower())) return true;
            if (b.ToLower().Contains(a.ToLower())) return true;
            return false;
        }

        /// <summary>
        /// Empty means both meanings are blank and no example is non-empty; the check recurses into
        /// the examples.
        /// </summary>
        public bool IsEmpty()
        {
            if (string.IsNullOrWhiteSpace(Meaning) && string.IsNullOrWhiteSpace(AlternateMeaning))
            {
                if (Examples.Count == 0) return true;
                var keepIt = false;
                foreach (var wd in Examples)
                {
                    if (!wd.IsEmpty())
                    {
                        keepIt = true;
                        break;
                    }
                }
                return !keepIt;
            }
            return false;
        }

        /// <summary>
        /// True when Meaning is blank and there are either no examples or at least one non-empty
        /// example. AlternateMeaning is not checked here.
        /// </summary>
        public bool IsOrphanedExample()
        {
            if (string.IsNullOrWhiteSpace(Meaning))
            {
                if (Examples.Count == 0) return true;
                var keepIt = false;
                foreach (var wd in Examples)
                {
                    if (!wd.IsEmpty())
                    {
                        keepIt = true;
                        break;
                    }
                }
                return keepIt;
            }
            return false;
        }

        /// <summary>
        /// A null argument makes a new instance, so callers must use the return value to keep it.
        /// </summary>
        public static WordDefinition SetDefinition(string definition, WordDefinition wd)
        {
            if (wd == null) wd = new WordDefinition();
            wd.Meaning = definition;
            return wd;
        }

        public static WordDefinition SetFirstExample(string example, string exampleTranslation, WordDefinition wd)
        {
            if (wd == null) wd = new WordDefinition();
            // An entry that is itself an example takes the text directly; otherwise the first
            // example is filled and is created when the list is empty.
            if (wd.IsExample)
            {
                wd.Meaning = example;
                wd.AlternateMeaning = exampleTranslation;
            }
            else
            {
                if (wd.Examples.Count == 0)
                {
                    var wdx = new WordDefinition();
                    wdx.IsExample = true;
                    wd.Examples.Add(wdx);
                }
                // A first example that is not flagged IsExample is left unchanged, and the call
                // then makes no change at all.
                if (wd.Examples.Count > 0 && wd.Examples[0].IsExample)
                {
                    wd.Examples[0].Meaning = example;
                    wd.Examples[0].AlternateMeaning = exampleTranslation;
                }
            }
            return wd;
        }

        /// <summary>
        /// Returns the example text and its translation in that order, or an empty list when there
        /// is no example.
        /// </summary>
        public static List<string> GetFirstExample(WordDefinition wd)
        {
            var translations = new List<string>();
            if (wd.IsExample)
            {
                translations.Add(wd.Meaning);
                translations.Add(wd.AlternateMeaning);
            }
            else if (wd.Examples.Count > 0 && wd.Examples[0].IsExample)
            {
                translations.Add(wd.Examples[0].Meaning);
                translations.Add(wd.Examples[0].AlternateMeaning);
            }
            return translations;
        }

        /// <summary>
        /// Returns Meaning only for ordinary definitions and an empty string for example entries.
        /// </summary>
        public static string GetDefinition(WordDefinition wd)
        {
            if (wd != null && !wd.IsExample) return wd.Meaning;
            return string.Empty;
        }

        /// <summary>
        /// Builds "Meaning: AlternateMeaning", then a new line and " - " plus the first example.
        /// For example, house, Haus and "a big house" give "house: Haus", a new line and " - a big
        /// house". Both meanings blank gives an empty string even when examples exist.
        /// </summary>
        public override string ToString()
        {
            var s = string.Empty;
            if (!String.IsNullOrWhiteSpace(Meaning)) s += Meaning;
            if (!String.IsNullOrWhiteSpace(AlternateMeaning))
            {
                var colon = s.Length > 0 ? ": " : string.Empty;
                s += colon + AlternateMeaning;
            }
            if (s.Length > 0)
            {
                s += Environment.NewLine;
                if (Examples.Count > 0)
                {
                    s += " - " + Examples[0].ToString();
                }
            }
            return s;
        }
    }
}
