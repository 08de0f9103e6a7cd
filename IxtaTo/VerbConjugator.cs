/*
 * Guesses the infinitive of an inflected Spanish verb form from fixed lists of -ar, -er and -ir
 * endings. Each public method tries one verb class and passes its list to HasCompatibleEnding.
 * That method swaps the longest matching ending for "ar", "er" or "ir". The result is only a
 * candidate and is not checked against any dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxriRel;

namespace IxtaTo
{
    public class VerbConjugator
    {

        public static bool HasCompatibleArEnding(string inflection, out string infinitive)
        {
            // For example, "habló" matches "ó" and gives "hablar".
            var compatibleErEndings  = new List<string> { "ábamos", "abas", "aban", "amos", "aste", "aron","áis","aba","aré","arás","ará","aremos","aréis","arán","aríamos","arían","aríais","aría","áremos","aren","are","ares","ando", "ó" };
            if (HasCompatibleEnding(inflection, compatibleErEndings, "ar", out infinitive))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first ending that matches after sorting, so the longest ending wins and only
        /// one ending is ever removed. When nothing matches, root is empty and the method returns
        /// false.
        /// </summary>
        private static bool HasCompatibleEnding(string inflection, List<string> endings, string infinitiveEnding, out string root)
        {
            root = string.Empty;
            // Sorting by length matters because endings overlap. "hablábamos" also ends in "amos",
            // which would give "hablabar", but "ábamos" is tried first and gives "hablar".
            // OrderByDescending is stable, so endings of equal length keep their list order.
            var orderedEndings = endings.OrderByDescending(e => e.Length).ToList();
            for (int i = 0; i < orderedEndings.Count; i++)
            {
                if (inflection.EndsWith(orderedEndings[i]))
                {
                    root = inflection.Substring(0, inflection.Length - orderedEndings[i].Length) + infinitiveEnding;
                    return true;
                }
            }

            return false;
        }

        public static bool HasCompatibleErEnding(string inflection, out string infinitive)
        {
            // For example, "comiendo" matches "iendo" and gives "comer". Several endings, such as
            // "imos", "iste" and "ió", are also in the -ir list, so the order in which a caller
            // tries the two methods decides which infinitive such a form gets.
            var compatibleErEndings  = new List<string> { "emos", "éis", "iste", "imos", "ieron", "ía", "ías", "ían", "íamos", "ería", "eríamos","erían","eré","erás","erá","eremos","erán","ería","eríamos","ía","erías", "erían", "iendo", "ió" };
            if (HasCompatibleEnding(inflection, compatibleErEndings, "er", out infinitive))
            {
                return true;
            }

            return false;
        }

        public static bool HasCompatibleIrEnding(string inflection, out string infinitive)
        {
            // For example, "viviremos" matches "iremos" and gives "viv" + "ir" = "vivir".
            var compatibleErEndings = new List<string> { "is","iste", "imos", "ieron", "ía","ías","ían","íamos","iría","iríamos","irían","iré","irás","irá","iremos","irán","iría","iríamos","irías", "irían", "iendo", "ió" };
            if (HasCompatibleEnding(inflection, compatibleErEndings, "ir", out infinitive))
            {
                return true;
            }

            return false;
        }

    }
}
