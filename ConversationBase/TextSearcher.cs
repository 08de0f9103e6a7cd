using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ConversationBase
{
    public class TextSearcher
    {
        /// <summary>
        /// Searches textInfo.Text as a multiline, CultureInvariant string that ignores case and finds the index of every match, 
        /// then returns the wordIndex of every match, using textInfo.GetWordFormIndex
        /// </summary>
        /// <param name="regexSearchExpression">
        /// A valid regex search expression. Case and punctuation are ignored.
        /// Remember to escape any characters that need to be escaped. For example, use \* to find an * because * has a special meaning in regex.
        /// </param>
        /// <returns>A list of matches with word indices</returns>
        public static List<TextSearcherResult> FindMatches(string regexSearchExpression, MetaText textInfo)
        {            
            var searchResults = new List<TextSearcherResult>();
            var options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant;
            
            var regex = new Regex(regexSearchExpression, options);
            // Each match gives one result, and matches never overlap. Invalid regex syntax throws
            // ArgumentException in the Regex constructor above.
            for (var match = regex.Match(textInfo.Text); match.Success; match = match.NextMatch())
            {
                var searchResult = new TextSearcherResult
                                       {
                                           MatchOffset = match.Index, 
                                           MatchLength = match.Value.Length, 
                                           WordFormIndex = textInfo.GetWordFormIndex(match.Index),
                                           WordFormCount = CountWords(match.Value)
                                       };
                searchResults.Add(searchResult);
            }
            return searchResults;
        }

        /// <summary>
        /// Counts the number of words by counting all blocks of text separated by word boundaries
        /// </summary>
        /// <param name="value">The display string</param>        
        /// <returns>Word count</returns>
        private static int CountWords(string value)
        {   
            // Trimming drops leading and trailing boundaries, so they neither add a word nor leave
            // a trailing boundary run.
            var trimmedResult = value.Trim();
            var wordCount = 0;
            var previousCharIsBoundary = false;
            for (var i = 0; i < trimmedResult.Length; i++)
            {
                if (StringHelpers.IsWordEndingBoundary(trimmedResult[i]))
                {
                    // A run of consecutive boundary characters counts as one separator, for
                    // example "a,  b" gives 1 + 1 = 2.
                    if (!previousCharIsBoundary)
                    {
                        wordCount++;
                    }

                    previousCharIsBoundary = true;
                }
                else
                {
                    previousCharIsBoundary = false;
                }
            }
            // A trailing run of boundaries, such as final punctuation, separates nothing.
            if (previousCharIsBoundary)
                wordCount--;
            // Separators plus one gives words, for example "uno dos tres" has 2 separators and
            // returns 3. An empty or all-boundary match still returns 1.
            return wordCount + 1;
        }

    }
}
