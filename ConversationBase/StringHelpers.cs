/*
 * String utilities for searching Spanish text: accent folding, accent-insensitive and whole-word
 * matching, removal of punctuation and illegal characters, and quote conversion. It also has
 * helpers for code page 1252 and Base64, for splitting long strings into pieces and for round-trip
 * date text. IndexOf is the core search used by the find code; it folds accents, chooses a case
 * rule and can match a phrase word by word. Accent folding maps each accented letter to one plain
 * letter, so folded strings keep their length and indices found in them hold for the originals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ConversationBase
{
    public class StringHelpers
    {
        #region Inner Classes
        /// <summary>
        /// Lookup set of the accented letters handled here; RemoveAccents lists the same pairs in
        /// its Replace chain.
        /// </summary>
        private static readonly Dictionary<char, char> _accentedLetterMapper;

        static StringHelpers()
        {
            _accentedLetterMapper = new Dictionary<char, char>
                                        {
                                            { 'á', 'a' },
                                            { 'é', 'e' },
                                            { 'í', 'i' },
                                            { 'ó', 'o' },
                                            { 'ú', 'u' },
                                            { 'ü', 'u' },
                                            { 'Á', 'A' },
                                            { 'É', 'E' },
                                            { 'Í', 'I' },
                                            { 'Ó', 'O' },
                                            { 'Ú', 'U' },
                                            { 'ñ', 'n' },
                                            { 'Ñ', 'N' }
                                        };
            // Finds each run of word characters; IndexOf walks these runs for whole-word matching.
            _wholeWordFinder = new Regex( @"[\w]+", RegexOptions.Compiled  );
        }

        private static Regex _wholeWordFinder;
        #endregion

        /// <summary>
        /// Primitive search of a target string within a given string.
        /// </summary>
        /// <param name="searchFor">string to search for</param>
        /// <param name="searchIn">string to search in</param>
        /// <param name="comparisonMethod">case sensitivity parameter</param>
        /// <param name="ignoreAccents">whether or not to ignore accents</param>
        /// <returns>true if string is found</returns>
        public static bool InString( string searchFor, string searchIn, StringComparison comparisonMethod, bool ignoreAccents )
        {
            // Tests three cases: the whole target equals the word, the target ends with a space
            // and the word, or the word followed by a space appears anywhere. With "el gato
            // negro", "gato" is found by the third test and "negro" by the second.
            string stringToLookFor = searchFor;
            string targetString = searchIn;

            if( ignoreAccents )
            {
                // Folding is skipped for a string with no mapped letter, which is then used as it
                // is.
                if( ContainsAccentedLetter( searchFor ) )
                {
                    stringToLookFor = RemoveAccents( searchFor );
                }
                if( ContainsAccentedLetter( searchIn ) )
                {
                    targetString = RemoveAccents( searchIn );
                }
            }

            if( targetString.Equals( stringToLookFor, comparisonMethod ) )
            {
                return true;
            }

            if( targetString.EndsWith( " " + stringToLookFor, comparisonMethod ) )
            {
                return true;
            }

            if( targetString.IndexOf( stringToLookFor + " ", comparisonMethod ) >= 0 )
            {
                return true;
            }

            return false;
        }

        public static bool StringContainsWildcards( string text )
        {
            if( text.IndexOf( "*" ) >= 0 )
            {
                return true;
            }
            if( text.IndexOf( "?" ) >= 0 )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method tells you if the two strings are equal, ignoring accents.
        /// </summary>
        /// <param name="a">target string</param>
        /// <param name="b">string to compare</param>
        /// <param name="comparisonMethod">comparison method</param>
        /// <returns>true if they are equal</returns>
        public static bool StringsAreEqualIgnoringAccents( string a, string b, StringComparison comparisonMethod )
        {
            // RemoveAccents keeps length, so strings of unequal length can never become equal
            // after folding.
            if( a.Length != b.Length )
            {
                return false;
            }

            string lookin = RemoveAccents( a );
            string lookfor = RemoveAccents( b );

            return lookin.Equals( lookfor, comparisonMethod );
        }

        public static int IndexOf( string lookFor, string within, FindOptions options )
        {
            // With no options the search is culture-sensitive and case-sensitive, and accents
            // count.
            if( options == FindOptions.None )
            {
                return within.IndexOf( lookFor );
            }

            var ignoreAccents = ( options & FindOptions.IgnoreAccents ) == FindOptions.IgnoreAccents;
            var matchCase = ( options & FindOptions.MatchCase ) == FindOptions.MatchCase;
            var matchWholeWord = ( options & FindOptions.MatchWholeWord ) == FindOptions.MatchWholeWord;

            string lookInString = ignoreAccents ? RemoveAccents( within ) : within;
            string lookForString = ignoreAccents ? RemoveAccents( lookFor ) : lookFor;
            // The case rule uses the invariant culture either way.
            StringComparison comparison = matchCase ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;

            if( matchWholeWord )
            {
                // What we're doing here is finding each word in lookInString and comparing it to the words in lookForString passed in.
                List<string> matchedWords = new List<string>();
                // An empty search phrase leaves this array empty, and is found nowhere.
                string[] searchWords = lookForString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if( searchWords.Length == 0 )
                    return -1;
                int phraseMatchedIndex = -1;
                Match phraseStart = null;

                // Walks the word runs, comparing each with the next expected search word. Example:
                // searching "big dog" in "the big big dog", the first "big" starts a match and the
                // second fails against "dog" but restarts the phrase. "dog" then completes it, and
                // 8 is returned.
                for( Match matchWord = _wholeWordFinder.Match( lookInString ); matchWord.Success; matchWord = matchWord.NextMatch() )
                {
                    string wordFound = matchWord.ToString();
                    if( searchWords[ matchedWords.Count ].Equals( wordFound, comparison ) )
                    {
                        matchedWords.Add( wordFound );
                        if( matchedWords.Count == 1 )
                        {
                            // We found the first matched word!!
                            phraseMatchedIndex = matchWord.Index;
                            phraseStart = matchWord;
                        }
                        if( matchedWords.Count == searchWords.Length )
                        {
                            // We found all the words!
                            break;
                        }
                        continue;
                    }
                    // On a mismatch the partial match is dropped, but the current word may restart
                    // the phrase; after two or more matched words the search goes back to the word
                    // after the phrase's first word.
                    bool rewind = matchedWords.Count > 1;
                    phraseMatchedIndex = -1;
                    matchedWords.Clear();
                    if( rewind )
                    {
                        // NextMatch on the phrase's first word resumes at the word after it.
                        // Searching "a b c" in "a b a b c" fails at the second "a", rewinds to the
                        // first "b", and later matches from index 4.
                        matchWord = phraseStart;
                        continue;
                    }
                    if( searchWords[ 0 ].Equals( wordFound, comparison ) )
                    {
                        // This word may start the phrase again.
                        matchedWords.Add( wordFound );
                        phraseMatchedIndex = matchWord.Index;
                        phraseStart = matchWord;
                    }
                }

                // Only a complete phrase returns its start; a partial match at the end of the text
                // gives -1.
                return matchedWords.Count == searchWords.Length ? phraseMatchedIndex : -1;
            }

            // Without whole-word matching, the folded search string is looked for as a plain
            // substring.
            return lookInString.IndexOf( lookForString, comparison );
        }

        public static string CreateDelimitedString( string[] items, string delimiter )
        {
            // Appends the delimiter after every item and then removes the final one: {"a","b"}
            // with "," gives "a,b", and no items give an empty string.
            string itemsString = string.Empty;
            foreach( string item in items )
            {
                itemsString += ( item + delimiter );
            }
            if( itemsString.EndsWith( delimiter ) )
            {
                itemsString = itemsString.Substring( 0, itemsString.Length - delimiter.Length );
            }
            return itemsString;
        }

        public static string RemoveAccents( string text )
        {
            // Covers the same letters as the map.
            return text.Replace( 'á', 'a' ).Replace( 'é', 'e' ).Replace( 'í', 'i' ).Replace( 'ó', 'o' ).Replace( 'ú', 'u' ).Replace( 'ü', 'u' )
                .Replace( 'Á', 'A' ).Replace( 'É', 'E' ).Replace( 'Í', 'I' ).Replace( 'Ó', 'O' ).Replace( 'Ú', 'U' ).Replace( 'ñ', 'n' ).Replace( 'Ñ', 'N' );
        }

        public static bool ContainsAccentedLetter( string text )
        {
            var poem = text;
            foreach( char letter in poem )
            {
                if( _accentedLetterMapper.ContainsKey( letter ) )
                    return true;
            }
            return false;
        }

        public static bool IsAccentedCharacter( char c )
        {
            return _accentedLetterMapper.ContainsKey( c );
        }

        public static string RemoveSpanishPunctuation( string text )
        {
            return text.Replace( "¡", "" ).Replace( "¿", "" ).Replace( "!", "" ).Replace( "?", "" ).Replace( ".", "" ).Replace( "-", "" ).Replace( ";", "" );
        }

        public static bool IsWord( string text )
        {
            if( string.IsNullOrEmpty( text ) )
                return false;

            // One word means no space inside the trimmed text, as counted by CountChar.
            return text.Trim().CountChar( ' ' ) == 0;
        }

        /// <summary>
        /// Returns a count of words in a string of characters.
        /// Note this method works on all languages unlike similar methods that look for single space separators
        ///  and only work on English.
        /// </summary>
        /// <returns></returns>
        public static int CountWords( string text )
        {
            // Null counts as zero words; any run of characters between whitespace, punctuation
            // included, counts as one word.
            if( text == null )
                return 0;

            int count = 0;
            // lastCharWasWs is true while inside a run of non-whitespace, so each run is counted
            // once at its first character: "  hola  mundo " gives 2.
            bool lastCharWasWs = false;
            foreach( char ch in text )
            {
                if( char.IsWhiteSpace( ch ) )
                {
                    lastCharWasWs = false;
                    continue;
                }
                if( !lastCharWasWs )
                    count++;

                lastCharWasWs = true;
            }
            return count;
        }

        public static string RemovePunctuation( string text )
        {
            return RemoveSpanishPunctuation( text ).Replace( ",", "" ).Replace( "(", "" ).Replace( ")", "" ).Replace( ":", "" ).Replace( "—", "" ).Replace( "»", "" );
        }

        /// <summary>
        /// Produces a search spec that holds all letters and wildcards but strips off any commas..
        /// </summary>
        public static string RemoveIllegalSearchCharacters( string searchSpec )
        {
            string result = string.Empty;
            foreach( char letter in searchSpec )
            {
                bool allowed = false;
                // Keeps accented letters from the map, characters from 'A' to 'z', the two
                // wildcards and spaces; commas, digits and other characters are dropped.
                if( IsAccentedCharacter( letter ) || ( letter >= 'A' && letter <= 'z' ) || ( StringContainsWildcards( letter.ToString() ) ) || ( letter == ' ' ) )
                {
                    allowed = true;
                }
                if( allowed == true )
                    result += letter.ToString();

                // Stops once the result passes 30 characters, so at most 31 are returned.
                if( result.Length > 30 )
                    break;
            }
            return result;
        }

        public static bool ContainsStraightQuotes( string text )
        {
            if( string.IsNullOrEmpty( text ) )
                return false;

            if( text.IndexOf( '\'' ) >= 0 )
                return true;

            if( text.IndexOf( '\"' ) >= 0 )
                return true;

            return false;
        }

        public static string ChangeStraightQuotesToCurly( string text )
        {
            // Null or empty input, and text without straight quotes, come back unchanged.
            if( string.IsNullOrEmpty( text ) )
                return text;

            if( ContainsStraightQuotes( text ) == false )
                return text;

            char[] ar = text.ToCharArray();
            bool lookingForOpenSingle = false;
            bool lookingForOpenDouble = false;
            // Single and double quotes alternate between opening and closing forms on their own,
            // each starting with an opening form, with no look at the surrounding letters. "'a'
            // \"b\"" becomes ‘a’ “b”, and an apostrophe takes its turn in the alternation like any
            // other single quote.
            for( int i = 0; i < ar.Length; i++ )
            {
                char c = ar[ i ];
                if( c == '\'' ) // apostrophe
                {
                    if( lookingForOpenSingle == false )
                    {
                        ar[ i ] = '\u2018';
                        lookingForOpenSingle = true;
                    }
                    else
                    {
                        ar[ i ] = '\u2019';
                        lookingForOpenSingle = false;
                    }
                }

                if( c == '\"' ) // double quote
                {
                    if( lookingForOpenDouble == false )
                    {
                        ar[ i ] = '\u201c';
                        lookingForOpenDouble = true;
                    }
                    else
                    {
                        ar[ i ] = '\u201d';
                        lookingForOpenDouble = false;
                    }
                }
            }

            return new string( ar );
        }

        public static bool IsWordEndingBoundary( char c )
        {
            // Only space, carriage return and line feed count; tabs and punctuation do not.
            if( c == '\n' || c == '\r' || c == ' ' )
            {
                return true;
            }
            return false;
        }

        public static byte[] String2Bytes( string str )
        {
            // Code page 1252 maps each character to one byte; characters outside it cannot pass
            // through these conversions unchanged.
            return Encoding.GetEncoding( 1252 ).GetBytes( str );
        }

        public static string Bytes2String( byte[] bytes )
        {
            return Encoding.GetEncoding( 1252 ).GetString( bytes );
        }

        /// <summary>
        /// Base64 of the code page 1252 bytes, so DecodeFromBase64 reverses it for text within that
        /// code page.
        /// </summary>
        public static string Base64Encode( string toEncode )
        {
            byte[] toEncodeAsBytes = String2Bytes( toEncode );
            return Convert.ToBase64String( toEncodeAsBytes );
        }

        public static string DecodeFromBase64( string encodedData )
        {
            // Convert.FromBase64String throws FormatException for input that is not valid Base64.
            byte[] encodedDataAsBytes = Convert.FromBase64String( encodedData );
            return Bytes2String( encodedDataAsBytes );
        }

        /// <summary>
        /// Breaks the input string up into an array of strings no longer than the maxIemLength.
        /// Useful when trying to recombine a string using multiple xmlAttributes
        /// or elements.
        /// </summary>
        public static string[] BreakUpString( string original, int maxItemLength )
        {
            // Zero or negative lengths are rejected first, even for empty input.
            if( maxItemLength < 1 )
                throw new ArgumentException( "maxItemLength cannot be less than 1: " + maxItemLength.ToString() );

            if( string.IsNullOrEmpty( original ) )
                return new string[ 0 ];

            // Ceiling division: a 10-character string with maxItemLength 4 gives 3 pieces of 4, 4
            // and 2 characters, the last shortened by the Math.Min below.
            int numStrings = ( original.Length + maxItemLength - 1 ) / maxItemLength;
            string[] result = new string[ numStrings ];

            int startIndex = 0;
            for( int i = 0; i < numStrings; i++ )
            {
                int copyLength = Math.Min( maxItemLength, original.Length - startIndex );
                result[ i ] = original.Substring( startIndex, copyLength );
                startIndex += maxItemLength;
            }
            return result;
        }

        public static string RecombineString( string[] stringParts )
        {
            // Reverses BreakUpString by joining the pieces in order.
            return string.Concat( stringParts );
        }

        public static string RoundTripDateTimeToString( DateTime dateTime )
        {
            // The round-trip "O" format keeps full tick precision and the DateTimeKind, which
            // ParseExact with RoundtripKind restores.
            return dateTime.ToString( "O" );
        }

        public static DateTime RoundTripStringToDateTime( string dateTime )
        {
            return DateTime.ParseExact( dateTime, "O", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind );
        }
    }
}
