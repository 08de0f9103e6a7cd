/*
 * Normalizes user search specs made of words, spaces, commas and the ? and * wildcards, then turns
 * them into regex patterns in which commas separate alternatives. GetValidSearchSpec strips
 * illegal characters and repeats its cleanup until the text stops changing.
 * ConvertToRegexSearchString then maps each remaining character to a regex piece.
 */
using System.Text.RegularExpressions;

namespace ConversationBase
{
    public class SearchStringFormatter
    {
        /// <summary>
        /// Used when creating a SearchStringSpec
        /// </summary>
        /// <param name="rawString"></param>
        /// <returns></returns>
        public static string CoerceSearchString( string rawString )
        {
            if( rawString == null )
                return string.Empty;

            return GetValidSearchSpec( rawString );
        }

        public static string ConvertToRegexSearchSpec( string searchSpec )
        {
            return ConvertToRegexSearchSpec( searchSpec, true );
        }

        public static string ConvertToRegexSearchSpec( string searchSpec, bool ignoreAccents )
        {
            searchSpec = GetValidSearchSpec( ignoreAccents ? StringHelpers.RemoveAccents( searchSpec ) : searchSpec );
            if( searchSpec.Trim().Length == 0 )
            {
                return string.Empty;
            }
            return ConvertToRegexSearchString( searchSpec );
        }

        private static string GetValidSearchSpec( string searchSpec )
        {
            string parsedSpec = StripIllegalCharacters( searchSpec );

            // Each rule collapses runs or removes wildcard fragments left stranded beside commas
            // or spaces. For example, "casa,,perro" becomes "casa,perro" and "ca?*" becomes "ca*".
            Regex regex = new Regex( @",{2,}" );
            parsedSpec = regex.Replace( parsedSpec, "," ).Trim( ',' );

            regex = new Regex( @" {2,}" );
            parsedSpec = regex.Replace( parsedSpec, " " ).Trim( ' ' );

            regex = new Regex( @"\*{2,}" );
            parsedSpec = regex.Replace( parsedSpec, "*" );

            regex = new Regex( @", ,|,\?+ |,\* " );
            parsedSpec = regex.Replace( parsedSpec, "," );

            regex = new Regex( @"\?,|\*,| \? | \* " );
            parsedSpec = regex.Replace( parsedSpec, "" );

            regex = new Regex( @"\*\?|\?\*" );
            parsedSpec = regex.Replace( parsedSpec, "*" );

            // Recursing until a pass changes nothing handles cases where one replacement creates a
            // new match for an earlier rule.
            if( parsedSpec != searchSpec )
                return GetValidSearchSpec( parsedSpec );

            return parsedSpec;
        }

        private static string StripIllegalCharacters( string searchSpec )
        {
            string strippedSpec = string.Empty;
            // Character-class subtraction: the allowed set is space, ?, *, comma and word
            // characters, minus digits, underscore and ']'. All matched runs are concatenated, so
            // every other character is dropped.
            Regex regex = new Regex( @"[ \w?*,-[\d_\]]]*" );
            for( Match match = regex.Match( searchSpec ); match.Success; match = match.NextMatch() )
                strippedSpec += match.Value;

            return strippedSpec;
        }

        private static string ConvertToRegexSearchString( string searchSpec )
        {
            // Normalizing again leaves only word characters, spaces and the three special signs,
            // so the literal characters need no regex escaping.
            string validSearchSpec = GetValidSearchSpec( searchSpec );
            string result = string.Empty;
            foreach( char ch in validSearchSpec )
            {
                if( ch == '?' )
                    result = result + GetRegexQuestionmarkWildcard();
                else if( ch == '*' )
                    result = result + GetRegexAsterikWildcard();
                else if( ch == ',' )
                    result = result + "\\b" + GetRegexOr(); // "\b" means exactly match standalone word
                else
                    result = result + ch.ToString();
            }

            // Each alternative ends in \b; for example "cas*,perro" becomes "cas[\w]*\b|perro\b".
            return result + "\\b";
        }

        private static string GetRegexQuestionmarkWildcard()
        {
            return @"[\w]";
        }

        private static string GetRegexAsterikWildcard()
        {
            return @"[\w]*";
        }

        private static string GetRegexOr()
        {
            return "|";
        }
    }
}
