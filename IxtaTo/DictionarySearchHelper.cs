/*
 * Builds the options for a Spanish-to-English dictionary search. The chosen scope sets how many
 * direct finds, indirect finds and final results may be returned. Every other option stays at its
 * default, such as false for the Include flags and the not-found text set by the
 * LinguisticSearchOptions constructor.
 */
using System;
using ConversationBase;

namespace IxtaTo
{
    public class DictionarySearchHelper
    {
        public static LinguisticSearchOptions GetSearchOptions(string searchSpec, DictionarySearchScope latitude)
        {
            var options = new LinguisticSearchOptions
            {
                SearchSpec      = searchSpec,
                SearchLanguage  = ConversationLanguage.Spanish,
                TranslationLanguage = ConversationLanguage.English,
                SearchLatitude  = latitude
            };

            // Strict gives 0 direct, 0 indirect and 2 results; Normal gives 15, 10 and 4; Wide
            // gives 60, 50 and 10.
            switch (options.SearchLatitude)
            {
                case DictionarySearchScope.Strict:
                    options.MaxDirectFindResultsToReturn   = 0;
                    options.MaxIndirectFindResultsToReturn = 0;
                    options.MaxResultsToReturn = 2;
                    break;
                case DictionarySearchScope.Normal:
                    options.MaxDirectFindResultsToReturn   = 15;
                    options.MaxIndirectFindResultsToReturn = 10;
                    options.MaxResultsToReturn             = 4;
                    break;
                case DictionarySearchScope.Wide:
                    options.MaxDirectFindResultsToReturn   = 60;
                    options.MaxIndirectFindResultsToReturn = 50;
                    options.MaxResultsToReturn             = 10;
                    break;
                // This is reached only by a scope value outside the three named members, for
                // example one cast from an int.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return options;
        }
    }
}
