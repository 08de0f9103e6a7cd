/*
 * Groups the conjugated forms of one infinitive for one tense and mood. It returns them as a list
 * or as a printable block, in an order of persons the caller supplies, for example the list from
 * VerbConjugation.GetPersons. The heading is the English tense name, adjusted for the mood.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxriRel;

namespace IxtaTo
{
    #region Class - TenseConjugation

    public class TenseConjugation
    {
        public TenseConjugation()
        {
            Conjugations = new List<VerbConjugation>();
        }

        public string               Infinitive   { get; set; }
        public VerbTense            Tense        { get; set; }
        public VerbMood             Mood         { get; set; }
        public List<VerbConjugation> Conjugations { get; set; }

        /// <summary>
        /// Walks the persons in the order given and takes the first form stored for each one.
        /// Persons without a form are skipped, so the result can be shorter than persons and its
        /// positions need not line up with it. A person listed twice appears twice.
        /// </summary>
        public List<string> GetInflections(List<VerbPerson> persons)
        {
            var result = new List<string>();
            foreach (var person in persons)
            {
                var verbPerson = person;
                var conjugation = Conjugations.Where(c => c.Person == verbPerson).FirstOrDefault();
                if (conjugation != null)
                {
                    result.Add(conjugation.Conjugate);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts with the heading from ToString and then adds one indented "person form" line for
        /// each person that has a form, each line ending in a newline. For example, a Present
        /// Indicative table with hablo for yo gives "Present", then "  yo hablo". ToString throws
        /// for an unsupported tense or mood.
        /// </summary>
        public string ToString(List<VerbPerson> persons)
        {
            string lines = ToString() + Environment.NewLine;
            foreach (var person in persons)
            {
                var verbPerson = person;
                var conjugation = Conjugations.Where(c => c.Person == verbPerson).FirstOrDefault();
                if (conjugation != null)
                {
                    lines += "  " + conjugation.ToString() + Environment.NewLine;
                }
            }
            return lines;
        }

        /// <summary>
        /// Maps each supported tense to a fixed English label. Any other VerbTense value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetTenseNameInEnglish(VerbTense tense)
        {
            switch (tense)
            {
                case VerbTense.Present:
                    return "Present";
                case VerbTense.PresentPerfect:
                    return "Present Perfect";
                case VerbTense.PresentProgressive:
                    return "Present Progressive";
                case VerbTense.Past:
                    return "Past";
                case VerbTense.PastPerfect:
                    return "Past Perfect";
                case VerbTense.Imperfect:
                    return "Imperfect";
                case VerbTense.ImperfectProgressive:
                    return "Imperfect Progressive";
                case VerbTense.Future:
                    return "Future";
                case VerbTense.FuturePerfect:
                    return "Furture Perfect";
                case VerbTense.Conditional:
                    return "Conditional";
                case VerbTense.ConditionalPerfect:
                    return "Conditional Perfect";
                case VerbTense.Infinitive:
                    return "Infinitive";
                case VerbTense.PerfectInfinitive:
                    return "Pefect Infinitive";
                case VerbTense.PastProgressive:
                    return "Past Progressive";
                case VerbTense.FutureProgressive:
                    return "Future Progressive";
                case VerbTense.ConditionalProgressive:
                    return "Conditional Progressive";
                default:
                    throw new ArgumentOutOfRangeException("tense");
            }
        }

        /// <summary>
        /// Indicative keeps the tense name, and Suspended adds " Subjunctive", so Imperfect becomes
        /// "Imperfect Subjunctive". Imperative replaces the whole label with "Commands".
        /// </summary>
        public override string ToString()
        {
            var text = GetTenseNameInEnglish(Tense);

            // The tense name is looked up before the mood is checked, so an unsupported tense
            // throws even when the mood is Imperative.
            switch (Mood)
            {
                case VerbMood.Indicative:
                    break;
                case VerbMood.Imperative:
                    text = "Commands";
                    break;
                case VerbMood.Suspended:
                    text += " Subjunctive";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return text;
        }
    }

    #endregion
}
