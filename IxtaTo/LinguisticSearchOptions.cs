/*
 * Declares the language, dictionary, scope and search-type enums and the options object that is
 * passed to a search. It also provides a helper that strips one common Spanish ending (object
 * pronoun, diminutive or plural s) to give a second term to look up. The alias makes
 * ConversationLanguage here refer to the enum declared in this file. That enum is what
 * SearchLanguage and TranslationLanguage use, and what DictionarySearchHelper assigns to them.
 */
using System;
using ConversationBase;
using ConversationLanguage = IxtaTo.ConversationLanguage;

namespace IxtaTo
{
    #region Enumeration - ConversationLanguage

    public enum ConversationLanguage
    {
        English = 0,
        Spanish = 1,
        French  = 2,
        Italian = 3
    }
    #endregion

    #region Enumeration - SpanishDictionary

    public enum SpanishDictionary
    {
        UltraLingua = 0,
        Collins     = 1,
        Oxford      = 2
    }

    #endregion

    #region Enumeration - DictionaryScope

    /// <summary>
    /// DictionarySearchHelper handles only these three named values and throws for any other value.
    /// </summary>
    public enum DictionarySearchScope
    {
        Strict =  1,
        Normal = 3,
        Wide = 27
    }

    #endregion

    #region Enumeration - DictionarySearchType

    /// <summary>
    /// Marked Flags so that values can be combined with "|", for example Definitions | Examples is
    /// 3. No member uses 1 &lt;&lt; 2, so the value 4 has no name.
    /// </summary>
    [Flags]
    public enum DictionarySearchType
    {
        Definitions  = 1 << 0, // 1
        Examples     = 1 << 1, // 2
        Phrases      = 1 << 3, // 8
        Idioms       = 1 << 4, // 16
        Conjugations = 1 << 5  // 32
    }

    #endregion

    #region Class - LinguisticSearchOptions

    public class LinguisticSearchOptions : ICloneable
    {
        /// <summary>
        /// The constructor copies this into TextForNotFound, so a new options object starts with
        /// this text unless a caller replaces it.
        /// </summary>
        public const string DefaultTextForNotFound = "No definition found";

        /// <summary>
        /// Each pronoun is followed by one "~", so entries start every 3 characters here and every
        /// 4 in threeLetterObjectPronouns. The loops below depend on that spacing.
        /// </summary>
        private const string twoLetterObjectPronouns = "se~le~la~lo~te~me";
        private const string threeLetterObjectPronouns = "les~las~los~nos";

        public LinguisticSearchOptions()
        {
            TextForNotFound = DefaultTextForNotFound;
        }

        public ConversationLanguage SearchLanguage{get; set;}
        public ConversationLanguage TranslationLanguage { get; set; }
        public string					SearchSpec       {get; set;}
        public DictionarySearchScope SearchLatitude { get; set; }
        public int                      MaxResultsToReturn {get; set;}
        public int                      MaxDirectFindResultsToReturn { get; set; }
        public int                      MaxIndirectFindResultsToReturn { get; set; }
        public bool                     IncludeVos            {get; set;}
        public bool					IncludeVosotros       {get; set;}
        public bool					IncludeConjugations   {get; set;}
        public bool                     IgnoreAccents        {get; set;}
        public bool                     IgnoreCase           {get; set;}
        public bool                     WholeWords           {get; set;}
        public string					TextForNotFound		 {get; set;}

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every property is an enum, int, bool or string, so
        /// changing the copy never changes the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public static string RemoveIllegalCharacters(string searchSpec)
        {
            return StringHelpers.RemoveIllegalSearchCharacters(searchSpec);
        }

        /// <summary>
        /// Tries the endings in a fixed order and returns at the first one that matches. When it
        /// returns false, tryThis is empty. Each stage has a minimum length, which keeps at least
        /// two characters of the stem.
        /// </summary>
        public static bool EliminateCommonSpanishSuffixFromTerm(string searchSpec, out string tryThis)
        {
            tryThis = string.Empty;

            // first the object pronouns which are only two characters
            if (searchSpec.Length >= 4)
            {
                // The string has 17 characters, so i takes the values 0, 3, 6, 9, 12 and 15, and
                // Substring reads "se", "le", "la", "lo", "te" and "me". For example, "dame" ends
                // in "me" and becomes "da".
                for (int i = 0; i < twoLetterObjectPronouns.Length - 1; i += 3)
                {
                    if (searchSpec.EndsWith(twoLetterObjectPronouns.Substring(i, 2)))
                    {
                        tryThis = searchSpec.Substring(0, searchSpec.Length - 2);
                        return true;
                    }
                }
            }

            // then the group of three character object pronounds
            if (searchSpec.Length >= 5)
            {
                // The string has 15 characters, so i takes the values 0, 4, 8 and 12, and
                // Substring reads "les", "las", "los" and "nos". For example, "darlos" becomes
                // "dar".
                for (int i = 0; i < threeLetterObjectPronouns.Length - 1; i += 4)
                {
                    if (searchSpec.EndsWith(threeLetterObjectPronouns.Substring(i, 3)))
                    {
                        tryThis = searchSpec.Substring(0, searchSpec.Length - 3);
                        return true;
                    }
                }
            }

            // then the diminutive suffixes
            if (searchSpec.Length >= 6)
            {
                if (searchSpec.Length >= 7)
                {
                    if (searchSpec.EndsWith("quito") || searchSpec.EndsWith("quita"))
                    {
                        // Puts back the "c" that turns into "qu", e.g. "poquito" becomes "poco"; checked
                        // before "ito", which would otherwise take it first.
                        tryThis = searchSpec.Substring(0, searchSpec.Length - 5) + "c" + searchSpec.Substring(searchSpec.Length - 1, 1);
                        return true;
                    }
                }

                // The whole "cito" or "cita" is dropped, so "cafecito" becomes "cafe". This must
                // come before the "ito" rule, which would turn "cafecito" into "cafeco".
                if (searchSpec.EndsWith("cito") || searchSpec.EndsWith("cita"))
                {
                    tryThis = searchSpec.Substring(0, searchSpec.Length - 4);
                    return true;
                }

                // Drops "it" and keeps the final vowel so the gender ending stays, for example
                // "perrito" gives "perr" + "o" = "perro".
                if (searchSpec.EndsWith("ito") || searchSpec.EndsWith("ita"))
                {
                    tryThis = searchSpec.Substring(0, searchSpec.Length - 3) + searchSpec.Substring(searchSpec.Length - 1, 1);
                    return true;
                }

                // Works the same way as the "ito" rule: "perrillo" gives "perr" + "o" = "perro".
                if (searchSpec.EndsWith("illo") || searchSpec.EndsWith("illa"))
                {
                    tryThis = searchSpec.Substring(0, searchSpec.Length - 4) + searchSpec.Substring(searchSpec.Length - 1, 1);
                    return true;
                }
            }

            // then the common 's' vs 'es' plural denotion
            if (searchSpec.EndsWith("s"))
            {
                string altered = searchSpec.Substring(0, searchSpec.Length - 1);

                // Do a bit of inferral if altered is 5 characters or longer
                if (searchSpec.Length >= 6)
                {
                    // The shortened term is run through every stage again, so "casitas" becomes
                    // "casita" and then "cas" + "a" = "casa". If nothing matches, the call leaves
                    // tryThis empty, and the next line replaces it with the term minus its "s",
                    // for example "perros" becomes "perro".
                    if (EliminateCommonSpanishSuffixFromTerm(altered, out tryThis))
                    {
                        return true;
                    }
                    tryThis = altered;
                    return true;
                }
            }

            // Reached when the term is too short for every stage that could match, or when it has
            // none of the listed endings.
            return false;
        }
    }

    #endregion
}
