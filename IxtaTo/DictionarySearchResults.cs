/*
 * Collects everything one dictionary search produced: definitions, conjugation tables, examples
 * and conjugation examples.
 */
using System.Collections.Generic;

namespace IxtaTo
{
    #region Class - DictionarySearchResults

    public class DictionarySearchResults
    {
        /// <summary>
        /// All four lists are created here and have private setters, so they are never null.
        /// Callers fill them with Add instead of replacing them.
        /// </summary>
        public DictionarySearchResults()
        {
            Definition = new List<DictionaryResult>();
            Conjugations = new List<TenseConjugation>();
            Examples = new List<DictionaryResult>();
            ConjugationExamples = new List<DictionaryResult>();
        }

        public string SearchString { get; set; }

        public List<DictionaryResult> Definition { get; private set; }

        public List<TenseConjugation> Conjugations { get; private set; }

        public List<DictionaryResult> Examples { get; private set; }

        public List<DictionaryResult> ConjugationExamples { get; private set; }

        /// <summary>
        /// Returns true as soon as any one of the four lists has an entry. SearchString plays no
        /// part, so a search that found nothing counts as unsuccessful even when a search string is
        /// set.
        /// </summary>
        public bool IsLastSearchSuccessful()
        {
            return (Definition.Count + Conjugations.Count + Examples.Count + ConjugationExamples.Count) > 0;
        }
    }

    #endregion
}
