/*
 * Defines the six grammatical persons and a single conjugated form tagged with its tense, mood and
 * person. Helpers give the Spanish pronoun label for a person, the order in which persons are
 * shown and a short tense label.
 */
using System;
using System.Collections.Generic;
using IxriRel;

namespace IxtaTo
{
    #region Enumerations

    public enum VerbPerson
    {
        FirstPersonSingular = 0,
        SecondPersonSingular,
        ThirdPersonSingular,
        FirstPersonPlural,
        SecondPersonPlural,
        ThirdPersonPlural,
    }


    #endregion
    #region Class - ConjugationResult

    public class VerbConjugation
    {
        /// <summary>
        /// Infinitive always starts empty and has to be set separately after construction.
        /// </summary>
        public VerbConjugation(VerbTense tense, VerbMood mood, VerbPerson person, string conjugate)
        {
            Tense        = tense;
            Mood         = mood;
            Person       = person;
            Conjugate    = conjugate;
            Infinitive   = string.Empty;
        }

        public VerbMood     Mood       { get; set; }
        public VerbTense    Tense      { get; set; }
        public VerbPerson   Person     { get; set; }
        public string		Conjugate  { get; set; }
        public string       Infinitive { get; set; }

        /// <summary>
        /// The result is the pronoun label, a space and the form, for example "él, ella, Vd.
        /// habla".
        /// </summary>
        public override string ToString()
        {
            return GetPersonString(Person) + " " + Conjugate;
        }

        /// <summary>
        /// Uses the enum name instead of the English label from TenseConjugation. Suspended gives
        /// "Subjunctive " + name, for example "Subjunctive Imperfect", and Imperative gives
        /// "Command" whatever the tense. Any other mood falls through and returns just the name,
        /// without throwing.
        /// </summary>
        public static string GetTenseString(VerbConjugation conjugation)
        {
            string tense = String.Empty;

            switch (conjugation.Mood)
            {
                case VerbMood.Indicative:
                    break;
                case VerbMood.Imperative:
                    return "Command";
                case VerbMood.Suspended:
                    tense += "Subjunctive ";
                    break;
            }
            tense += conjugation.Tense.ToString();
            return tense;
        }

        /// <summary>
        /// Without vosotros the order is yo, tú, él, nosotros, ellos, and SecondPersonPlural is
        /// left out.
        /// </summary>
        public static List<VerbPerson> GetPersons(bool includeVosotros)
        {
            var persons = new List<VerbPerson>
                              {
                                  VerbPerson.FirstPersonSingular,
                                  VerbPerson.SecondPersonSingular,
                                  VerbPerson.ThirdPersonSingular,
                                  VerbPerson.FirstPersonPlural,
                                  VerbPerson.ThirdPersonPlural,
                              };
            // Index 4 places vosotros just before ThirdPersonPlural, so the list then follows the
            // enum order.
            if (includeVosotros) persons.Insert(4, VerbPerson.SecondPersonPlural);

            return persons;
        }

        /// <summary>
        /// Any value outside the six declared persons throws ApplicationException.
        /// </summary>
        public static string GetPersonString(VerbPerson person)
        {
            switch (person)
            {
                case VerbPerson.FirstPersonSingular:
                    return "yo";
                case VerbPerson.SecondPersonSingular:
                    return "tú";
                case VerbPerson.ThirdPersonSingular:
                    return "él, ella, Vd.";
                case VerbPerson.FirstPersonPlural:
                    return "nosotros";
                case VerbPerson.SecondPersonPlural:
                    return "vosotros";
                case VerbPerson.ThirdPersonPlural:
                    return "ellos, ellas, Vds.";
                default:
                    throw new ApplicationException("Unsupported Person: " + person.ToString());
            }
        }
    }

    #endregion
}
