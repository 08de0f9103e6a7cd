using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxriRel
{
    /// <summary>
    ///     Provides helper methods for parsing text used to create text units.
    /// </summary>
    public class TextParserHelpers
    {
        #region Regular Expression Members

        /// <summary>
        /// Standard tags are square-bracketed; MakeTag, MakeFunctionTag and GetSparseTag all build
        /// or check against this pair.
        /// </summary>
        private const string _openTag = "[";

        private const string _closeTag = "]";
        private const int _unassignedInt = -1;
        private static readonly Regex _tagParser;
        private static readonly Regex _headerTagParser;
        private static readonly Regex _affixParser;
        private static readonly Regex _paragraphTokenParser;
        private static readonly Regex _translationParser;
        private static readonly Regex _translationAndIdiomParser;
        private static readonly Regex _grammarTokenParser;
        private static readonly Regex _wordCountParser;
        private static readonly Regex _nonStandardUsageParser;
        private static readonly Regex _indexCardParser;
        private static readonly BracketChecker _bracketChecker;
        private const string _openSpeakerTag = "<";
        private const string _closeSpeakerTag = ">";
        private const string _idiomDelimiter = "|";
        private const string _openingParen = "(";
        private const string _closingParen = ")";
        private const string _openingBrace = "{";
        private const string _closingBrace = "}";
        public const string TitleDelimiter = "~";
        public const string NonStandardUsageFunctionName = "U";
        public const string IndexCardFunctionName = "F";

        /// <summary>
        /// All parsers are built once and compiled; the BracketChecker built here only gives the
        /// registered kinds to the checker that each call makes for itself, so no open/closed
        /// state carries across calls or threads.
        /// </summary>
        static TextParserHelpers()
        {
            // Each token is optional translation brackets, optional chained {..} grammar items,
            // then the word, which must end in punctuation or a single space. A paragraph whose
            // last word has no trailing space or punctuation would not match, which is why callers
            // append a space.
            _paragraphTokenParser = new Regex(@"(?<translation>\[[:',|()\-\w\s]*\])*(?<grammar>(?:\{[_() :\w]+?\})*)(?<word>[-]?[']?[¡¿]{0,1}[\p{L}'\-:\p{N}\(\)]+?(?:(?:\?\!\.,)|(?:[.?!,']{1,3}[']?[-]?)|(?:[']{0,1}[ ]{1}))[ ]*)",
                RegexOptions.Compiled);
            // Function is exactly one word character and the argument allows letters, digits,
            // spaces and "~" only; a tag with other punctuation is skipped by GetTags.
            _tagParser = new Regex(@"\[(?<function>[\w]) ?(?<arg>[\w\s~]*)\]", RegexOptions.Compiled);
            // The header form also admits ¿ ' , - ? in the argument, since header titles carry
            // punctuation.
            _headerTagParser = new Regex(@"\[(?<function>[\w]) ?(?<arg>[\w\s~¿',-\?]*)\]", RegexOptions.Compiled);
            // Every group may be empty, so this matches any input, including an empty string; Word
            // includes parentheses and inner hyphens, and a single leading or trailing hyphen goes
            // to Prefix or Suffix.
            _affixParser = new Regex(@"(?<Prefix>[-]?[^\p{L}\p{N}\(\)\-]*)(?<Word>[\p{L}\-\'\p{N}\(\)]*)(?<Suffix>[^\p{L}\p{N}\(\)\-]*[-]?)",
                RegexOptions.Compiled);

            // See http://stackoverflow.com/questions/10954579/overcome-regex-greediness-issue
            _grammarTokenParser = new Regex(@"\{(.*?)\}", RegexOptions.Compiled);
            // The optional "n:" prefix gives how many word forms the translation spans, e.g.
            // "[2:to go]" yields wordcount 2 and content "to go".
            _translationParser = new Regex(@"\[(?:(?<wordcount>[\d]+):)*(?<content>[-(),|'\w\s]+)\]", RegexOptions.Compiled);
            // Used only when the text contains "|"; the idiom must be one run of word characters
            // between two pipes just before the closing bracket.
            _translationAndIdiomParser = new Regex(@"\[(?:(?<wordcount>[\d]+):)*(?<content>[-(),|'\w\s]+)(?<idiom>\|{1}[\w]+\|{1})\]",
                RegexOptions.Compiled);
            // Matches only a leading count such as "{3:", so "{NVSI:1p}" without a count does not
            // match.
            _wordCountParser = new Regex(@"(?:\{(?<wordcount>[\d]+):)", RegexOptions.Compiled);
            // Usage ids are one to three digits; either case of the letter is accepted here,
            // though IsNonStandardUsageTag only accepts the upper case.
            _nonStandardUsageParser = new Regex("\\{(U|u)(?<usageId>[\\d]{1,3})\\}", RegexOptions.Compiled);
            // Card ids are 1 to 32 alphanumerics; again lower case passes here but not in
            // IsIndexCardTag.
            _indexCardParser = new Regex("\\{(F|f)(?<cardId>[\\dA-Za-z]{1,32})\\}", RegexOptions.Compiled);

            _bracketChecker = new BracketChecker(new List<BracketChecker.BracketType> {
                BracketChecker.BracketType.AngleBrackets, BracketChecker.BracketType.CurlyBraces,
                BracketChecker.BracketType.SquareBrackets, BracketChecker.BracketType.Parentheses
            });
        }

        #endregion Regular Expression Members

        #region TextTag

        /// <summary>
        ///     Returns List of function tags in text.
        /// </summary>
        /// <param name="text">Raw text which may contain tags</param>
        /// <param name="forTextHeader">True if this is the text header which has a slightly different tag format</param>
        /// <returns></returns>
        public static List<string> GetTags(string text, bool forTextHeader)
        {
            var tags = new List<string>();

            // Only matches of the chosen tag format are collected, in order of appearance;
            // unmatched text is silently dropped.
            for (var match = GetTagParser(forTextHeader).Match(text); match.Success; match = match.NextMatch()) {
                tags.Add(match.Value);
            }

            return tags;
        }

        /// <summary>
        ///     Returns List of function tags in text.  Defaults to standard text tags.
        /// </summary>
        /// <param name="text">Raw text which may contain tags</param>
        /// <returns></returns>
        public static List<string> GetTags(string text)
        {
            return GetTags(text, false);
        }

        private static Regex GetTagParser(bool forTextHeader)
        {
            return forTextHeader ? _headerTagParser : _tagParser;
        }

        /// <summary>
        ///     Builds a valid function tag
        /// </summary>
        /// <param name="function">Single letter which identifies the function. </param>
        /// <param name="args">Text which describes the arguments of the function.</param>
        /// <returns></returns>
        public static string MakeFunctionTag(string function, string args)
        {
            // The function must be one non-space character so that the result parses back through
            // _tagParser's single-character function group.
            Debug.Assert(function.Length == 1);
            Debug.Assert(function != " ");

            // e.g. function "T", args "My Title" gives "[T My Title]"; the space is optional when
            // read back.
            return _openTag + function + " " + args + _closeTag;
        }

        /// <summary>
        ///     Creates a tag as a string as per the specified type.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string MakeTag(string content, TextTagType type)
        {
            switch (type) {
            case TextTagType.Standard:
                return _openTag + content + _closeTag;
            case TextTagType.Speaker:
                // Speaker keys are one character, matching ValidateSpeakerKey's three-character
                // "<A>" form.
                Debug.Assert(content.Length == 1);
                return _openSpeakerTag + content + _closeSpeakerTag;
            case TextTagType.Formatting:
                return _openingParen + content + _closingParen;
            case TextTagType.MetaData:
                return _openingBrace + content + _closingBrace;
            default:
                throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        ///     Converts a tag into a human friendly structure of properties, each with a description.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="forTextHeader">True if the tag is for the header tag format</param>
        /// <returns></returns>
        public static TextTag GetTagProperties(string tag, bool forTextHeader)
        {
            var result = new TextTag();
            result.Function = String.Empty;
            result.Argument = String.Empty;

            // Only the first match is used; with no match both fields stay empty rather than null.
            for (Match m = GetTagParser(forTextHeader).Match(tag); m.Success; m = m.NextMatch()) {
                result.Function = m.Groups["function"].Value;
                result.Argument = m.Groups["arg"].Value;

                break;
            }

            return result;
        }

        /// <summary>
        ///     Converts a tag into a human friendly structure of properties, each with a description.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static TextTag GetTagProperties(string tag)
        {
            return GetTagProperties(tag, false);
        }

        #endregion TextTag

        #region Sparse References

        /// <summary>
        ///     Returns the tag inside the format marker.
        /// </summary>
        /// <remarks>
        ///     Any change in the marker syntax must impact this method.
        /// </remarks>
        /// <param name="text">Assumed to be in the format (openVerb,<letter>,closeVerb), or (openDefinition,<letter>,closeDefinition)</param>
        /// <returns>string which is inside the tags, for example "U"</returns>
        public static string GetSparseTag(string text)
        {
            // Text must be exactly three characters, opening with [ or < and closing with > or ];
            // the middle character is returned unchecked.
            Debug.Assert(text.Length == 3);
            Debug.Assert((_openTag + _openSpeakerTag).Contains(text.Substring(0, 1)));
            Debug.Assert((_closeSpeakerTag + _closeTag).Contains(text.Substring(2, 1)));

            return text.Substring(1, 1);
        }

        #endregion Sparse References

        #region WordForms

        /// <summary>
        ///     Breaks a raw word into Word, Prefix and Suffix.
        /// </summary>
        /// <param name="rawWordText">eg. "(inicial)"</param>
        /// <returns></returns>
        public static TextWordForm ParseWord(string rawWordText)
        {
            TextWordForm result = null;
            TextPrefix prefixResult = ParsePrefix(rawWordText);
            string leadingTags = prefixResult.LeadingTags; // e.g. (b), (u), (i)
            string adjustedWord = prefixResult.Punctuation; // e.g. ¡hola!
            // Parentheses are no longer in adjustedWord here except inside the word, because
            // ParsePrefix removed the leading formatting codes.
            Match chunks = _affixParser.Match(adjustedWord);

            // chunks.Success should always be true, ie. empty strings are valid values, since a word can have no prefix or suffix.
            if (chunks.Success) {
                string prefix = leadingTags + chunks.Groups["Prefix"].Value;
                string suffix = chunks.Groups["Suffix"].Value;
                string word = chunks.Groups["Word"].Value;

                result = new TextWordForm(word, prefix, suffix);
            }

            return result;
        }

        /// <summary>
        ///     Parses the formatting tags and initial characters to the end of the formatting tags from a word form.
        /// </summary>
        /// <param name="rawWord">"(i)(b)... blah ... (b)(i)web." </param>
        /// <returns></returns>
        public static TextPrefix ParsePrefix(string rawWord)
        {
            var result = new TextPrefix();
            result.LeadingTags = String.Empty;
            result.Punctuation = rawWord;

            var startingTag = rawWord.IndexOf(_openingParen);
            var endingTag = rawWord.LastIndexOf(_closingParen);

            if (!(startingTag < 0)) {
                // Takes everything from the first "(" to the last ")"; e.g. "¿(i)(b)hola?" gives
                // "(i)(b)". A ")" before the first "(" makes the length negative and Substring
                // throws.
                result.LeadingTags = rawWord.Substring(startingTag, endingTag - startingTag + 1); // e.g. "(i)(b)"

                // Only the characters before the first "(" are checked as prefix punctuation;
                // codes after the word would leave letters here and be rejected below.
                result.Punctuation = (startingTag > 0) ? rawWord.Substring(0, startingTag) : String.Empty; // e.g. "¿"

                // make sure prefix contains no invalid characters
                var invalidMatches = ContainsUnexpectedCharacters(result.Punctuation, @"[^\¡\¿']");
                if (invalidMatches.Length > 0) {
                    // Warning: excluding "(" and ")" characters does not catch embedded parens, or parens in the wrong place, such as " )i(b)ab". 
                    throw new ApplicationException(String.Format(
                        "Raw Word {0} contains invalid prefix punctuation, or formatting codes incorrectly placed at end: {1}", rawWord, invalidMatches));
                }

                // Prefix punctuation and the rest of the word are rejoined without the codes, e.g.
                // "¿(i)hola?" becomes "¿hola?".
                result.Punctuation += rawWord.Substring(endingTag + 1); // e.g. "¡hola!"
            }

            return result;
        }

        #endregion WordForms

        #region Grammar

        /// <summary>
        ///     Parses a string of grammar items enclosed in curly braces. Returns list of such strings.
        /// </summary>
        /// <param name="text">eg. "{NVSF:mf:sg}{NVSM:mf:sg}"</param>
        /// <returns></returns>
        public static List<string> ParseMetaDataString(string text)
        {
            var result = new List<string>();

            MatchCollection matches = _grammarTokenParser.Matches(text);
            foreach (Match match in matches) {
                result.Add(match.Value);
            }

            return result;
        }

        /// <summary>
        ///     Simplifies strings like {2:NVSI:1p} to {NVSI:1p}, and sets the start and end index.
        /// </summary>
        /// <param name="metaDataString"></param>
        /// <returns></returns>
        public static WordFormSpan PreProcessMetaDataString(string metaDataString)
        {
            // A leading count like "{2:NVSI:1p}" marks a grammar item spanning that many word
            // forms.
            Match match = _wordCountParser.Match(metaDataString);
            if (match.Success) {
                var numberOfItems = Convert.ToInt32(match.Groups["wordcount"].Value);
                // Drops the digits and colon after the brace: "{2:NVSI:1p}" keeps "{" plus the
                // text from index 3, giving "{NVSI:1p}" with an ending index of 2.
                var simplified = metaDataString.Substring(0, 1) + metaDataString.Substring((numberOfItems.ToString().Length + 2));
                return new WordFormSpan {
                    Text = simplified,
                    WordStartingIndex = 1,
                    WordEndingIndex = numberOfItems
                };
            }
            // Without a count the item covers just one word form, so start and end are both 1.
            return new WordFormSpan {
                Text = metaDataString,
                WordStartingIndex = 1,
                WordEndingIndex = 1
            };
        }

        #endregion Grammar

        #region NonStandardUsage

        private static bool IsIdiomDefined(string text)
        {
            return text.IndexOf(_idiomDelimiter) >= 0;
        }

        /// <summary>
        ///     Returns true if the text is a NonStandardUsage tag string, e.g. {U234}
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool IsNonStandardUsageTag(string tag)
        {
            // Case-sensitive, so "{u42}" is not recognised as a usage tag even though the usage
            // parser would accept it.
            return tag.StartsWith("{" + NonStandardUsageFunctionName);
        }

        /// <summary>
        ///     Returns true if the text is an IndexCard tag string.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool IsIndexCardTag(string tag)
        {
            return tag.StartsWith("{" + IndexCardFunctionName);
        }

        /// <summary>
        ///     Parses the text for the IndexCardId value, which is a "card" value from an external card library, such as "503000002"
        /// </summary>
        /// <param name="text">e.g., {F502} where F is the card function</param>
        /// <returns></returns>
        public static string ParseIndexCardId(string text)
        {
            Match match = _indexCardParser.Match(text);
            if (match.Success) {
                return match.Groups["cardId"].Value;
            }
            throw new ApplicationException("Invalid IndexCard tag: " + text);
        }

        /// <summary>
        ///     Parses the text for the Non-Standard Usage value, a numeric representation of the sense of a word form.
        /// </summary>
        /// <param name="text">e.g., {U42}</param>
        /// <returns></returns>
        public static string ParseNonStandardUsageId(string text)
        {
            Match match = _nonStandardUsageParser.Match(text);
            if (match.Success) {
                return match.Groups["usageId"].Value;
            }
            throw new ApplicationException("Invalid NonStandardUsage tag: " + text);
        }

        #endregion NonStandardUsage

        #region Translation

        private static Match GetTranslationMatch(string text)
        {
            // The idiom form requires the pipe-delimited idiom; plain translations use the simpler
            // parser so a missing idiom does not fail them.
            return IsIdiomDefined(text) ? _translationAndIdiomParser.Match(text) : _translationParser.Match(text);
        }

        public static RawTranslationItem ParseTranslation(string text)
        {
            RawTranslationItem result = null;
            Match match = GetTranslationMatch(text);

            // Acts as an if: only the first match is read, and missing wordcount defaults to
            // spanning one word form.
            while (match.Success) {
                var wordCount = match.Groups["wordcount"].Value;
                result = new RawTranslationItem {
                    WordFormCount = String.IsNullOrEmpty(wordCount) ? 1 : Convert.ToInt32(wordCount),
                    Content = match.Groups["content"].Value.Trim()
                };
                Debug.Assert(match.Captures.Count == 1);

                break;
            }

            // An input with no translation match always throws rather than returning null.
            if (result == null)
                throw new ApplicationException("Invalid Translation: " + text);

            return result;
        }

        #endregion Translation

        #region Paragraphs

        /// <summary>
        ///     Parses a single paragraph of a target text into a list of RawWord and punctuation strings.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="validator"></param>
        /// <returns></returns>
        public static List<RawWordForm> ParseParagraph(string text, ITextValidator validator)
        {
            var result = new List<RawWordForm>();
            var checkString = String.Empty;
            var isParsedParagraphValid = false;

            // Appends a space only when the text has no trailing space, so the final word can
            // satisfy the word group's required terminator.
            var textPlus1 = (text.TrimEnd(" ".ToCharArray()).Length >= text.Length) ? text + " " : text;
            Match tokenMatch = _paragraphTokenParser.Match(textPlus1);
            while (tokenMatch.Success) {
                var translation = tokenMatch.Groups["translation"].Value;
                var metaDataString = tokenMatch.Groups["grammar"].Value;
                var rawWord = tokenMatch.Groups["word"].Value;

                // Each part must pass in order; a token failing any check is skipped and not added
                // to the result.
                var isValid = TextValidator.IsValid(translation, validator.ValidateRawTranslation);
                if (isValid)
                    isValid = TextValidator.IsValid(metaDataString, validator.ValidateMetaDataString);
                if (isValid)
                    isValid = TextValidator.IsValid(rawWord.TrimEnd(), validator.ValidateRawWord);
                if (!isValid) {
                    // Despite its name, this flag is set when any token fails, and then the
                    // round-trip comparison below is skipped.
                    isParsedParagraphValid = true;
                    tokenMatch = tokenMatch.NextMatch();
                } else {
                    var item = new RawWordForm(translation, metaDataString, rawWord);

                    result.Add(item);

                    // Valid tokens are concatenated so their total can be compared with the input;
                    // any text the regex skipped makes the comparison fail.
                    checkString += tokenMatch.Value;
                    tokenMatch = tokenMatch.NextMatch();
                }
            }

            if (!isParsedParagraphValid)
                validator.AssertAreEqual(checkString.Trim(), text.Trim());

            return result;
        }

        /// <summary>
        ///     Takes the starting index -for the first character in the word- within the original text of each word form.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static int[] GetWordFormOffsets(string text)
        {
            return GetWordFormOffsets(text, new TextValidator());
        }

        /// <summary>
        ///     Takes the starting index -for the first character in the word- within the original text of each word form.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="validator"></param>
        /// <returns></returns>
        public static int[] GetWordFormOffsets(string text, ITextValidator validator)
        {
            // For the purpose of getting the offsets, we need to do the regex replace on an copy of the "text" variable contents.
            string textPlus1 = text + " ";
            // The speaker key is removed only for parsing; the scan below still walks the original
            // text, so offsets stay relative to the input with its key.
            List<RawWordForm> items = ParseParagraph(GetLineWithoutSpeakerKey(textPlus1), validator);

            var rawWordForms = new TextWordForm[items.Count];
            var indexes = new List<int>();

            for (var i = 0; i < items.Count; i++) {
                rawWordForms[i] = ParseWord(items[i].WordForm);
                indexes.Add(_unassignedInt);
            }

            // algorithm

            int j = 0;
            int wordLength;
            var bracketChecker = new BracketChecker(_bracketChecker.RegisteredBrackets);
            for (var i = 0; i < textPlus1.Length; i++) {
                // Stops once every parsed word has been placed.
                if (j == items.Count) {
                    break;
                }

                // Characters inside any brackets (translations, grammar, codes, speaker key) are
                // skipped so a word inside a translation is not mistaken for the text word.
                if (bracketChecker.IsCharBracketed(textPlus1[i])) continue;

                wordLength = rawWordForms[j].Word.Length;

                // Words that parsed to nothing (pure punctuation) get no offset and keep the
                // unassigned marker.
                if (wordLength == 0) {
                    j++;
                    continue;
                }
                // A word not found before the end of the text stays unassigned.
                if (i + wordLength > textPlus1.Length) break;
                // Compares the bare word, without prefix or suffix, at each position; the first
                // match after the previous word wins.
                var wordForm = textPlus1.Substring(i, wordLength);
                if (wordForm != rawWordForms[j].Word) {
                    continue;
                }

                if (indexes[j] == _unassignedInt) {
                    indexes[j] = i;

                    // Jumps past the word; with the loop increment the following character,
                    // usually a space or punctuation, is also skipped.
                    i += wordLength; // the loop increment also skips the character following the word.
                    j++;
                }
            }

            // Clean up any index values which were not set due to problems in the algorithm.

            var finalForm = indexes.Where(offset => offset != _unassignedInt).ToArray();

            return finalForm;
        }

        /// <summary>
        /// Takes the starting index -for the first character in the word- within the original text of each word form minus the translation portion.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="validator"></param>
        /// <returns></returns>
        public static List<int> GetWordFormWithMetaDataOffsets(string text, ITextValidator validator)
        {
            // set up the final list
            string textPlus1 = text + " ";
            List<RawWordForm> items = ParseParagraph(GetLineWithoutSpeakerKey(textPlus1), validator);
            List<int> indexes = new List<int>();

            int offSetInTargetText = 0;
            for (var i = 0; i < items.Count; i++)
            {
                string rawWordWithGrammar = items[i].ToString();
                // Searches the rebuilt token from just before the end of the previous match, so
                // repeated words map to successive occurrences; -1 is added when a token is not
                // found.
                int wordStart = textPlus1.IndexOf(rawWordWithGrammar, offSetInTargetText);
                indexes.Add(wordStart);
                offSetInTargetText = wordStart + rawWordWithGrammar.Length - 1;
            }
            return indexes;
        }

        /// <summary>
        ///     Makes sure there is no speaker key.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string GetLineWithoutSpeakerKey(string text)
        {
            // Strips a leading "<X>" only when it is a valid speaker key (one capital letter);
            // otherwise the text is unchanged.
            if (text.Length >= 3 && String.Empty == ValidateSpeakerKey(text.Substring(0, 3))) {
                return text.Substring(3);
            }
            return text;
        }

        /// <summary>
        ///     Trims brackets and returns an array of strings
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static List<string> ParseFormatting(string text)
        {
            var result = new List<string>();
            if (text.IndexOf(_openingParen) >= 0) {
                // Any text with "(" must end in ")", e.g. "(i)(b)" passes but "(i)x" throws.
                if (text.Substring(text.Length - 1, 1) != ")")
                    throw new ApplicationException("invalid formatting instructions: " + text);

                string tag = String.Empty;

                // Relies on this call's BracketChecker's state as characters are fed in: an opening
                // paren resets the tag, inner characters build it, and the closing paren emits it,
                // e.g. "(i)(b)" gives "i" and "b".
                var bracketChecker = new BracketChecker(_bracketChecker.RegisteredBrackets);
                for (var i = 0; i < text.Length; i++) {
                    if (bracketChecker.IsCharBracketed(text[i])) {
                        if (bracketChecker.IsRegisteredBracketSymbol(text[i]) &&
                            bracketChecker.AreBracketsNowOpen(BracketChecker.BracketType.Parentheses))
                            tag = "";
                        if (!bracketChecker.IsRegisteredBracketSymbol(text[i]))
                            tag += text[i];
                        if (bracketChecker.IsRegisteredBracketSymbol(text[i]) &&
                            !bracketChecker.AreBracketsNowOpen(BracketChecker.BracketType.Parentheses))
                            result.Add(tag);
                    }
                }
            }

            return result;
        }

        public static string ValidateRawWord(string word)
        {
            // Checks run in order and the first failure message is returned; an empty return means
            // the word is valid.
            if (word.IndexOf(" ") >= 0)
                return "Raw Word may not contain spaces: " + word;
            if (word.Length == 0)
                return "Raw Word may not be empty. ";
            // WARNING: "Raw Word may not contain any of the following characters: %%¿¡)({}<>= " excluding quotes, parens, braces and sign chars.

            var badCharacters = ContainsUnexpectedCharacters(word, @"[^\¡\¿\.,-\?':!\(\)\p{L}]");
            if (badCharacters.Length > 0) {
                return "Raw Word may not contain any of the following characters: " + badCharacters + " (" + word + ")";
            }

            TextWordForm wordForm;
            try {
                wordForm = TextParserHelpers.ParseWord(word);
                // ParseWord or ParsePrefix may throw on misplaced codes; that is turned into a
                // message below.
                if (!SuffixIsValid(wordForm.Suffix)) {
                    return "The suffix is bad; suffix = " + wordForm.Suffix;
                }
            }
            catch (Exception exc) {
                var result = String.Format("Raw Word ({0}) is invalid: {1}", word, exc.Message);
                return result;
            }

            // Prefix-specific validations
            badCharacters = ContainsUnexpectedCharacters(wordForm.Prefix.Punctuation, @"[^\¡\¿'-]");
            if (badCharacters.Length > 0) {
                return "Raw Word Prefix punctuation may not contain any of the following characters: " + badCharacters + " (" + word + ")";
            }

            // Suffix-specific validations

            badCharacters = ContainsUnexpectedCharacters(wordForm.Suffix, @"[^\.,\?!'-]");
            if (badCharacters.Length > 0) {
                return "Raw Word Suffix punctuation may not contain any of the following characters: " + badCharacters + " (" + word + ")";
            }

            //  Prefix formatting code validations
            if (wordForm.Prefix.LeadingTags.Length > 0) {
                var codes = ParseFormatting(wordForm.Prefix.LeadingTags);
                if (codes.Count < 1)
                {
                    return String.Format("Raw Word ({0} contains invalid Prefix Formatting Tags ({1}).", word, wordForm.Prefix.LeadingTags);
                }

                // ¿Check for embedded parens which might have slipped through the filter?
                var combinedCodes = "(" + String.Join(")(", codes.ToArray()) + ")";
                if (combinedCodes != wordForm.Prefix.LeadingTags)
                {
                    return String.Format("Raw Word ({0} contains invalid Prefix Formatting Tags ({1}, valid tags are ({2}).); ", word, wordForm.Prefix.LeadingTags, combinedCodes);
                }

                // Check against Valid Formatting Codes
                foreach (var code in codes)
                {
                    if (!FontInformation.IsValidFormattingCode(code))
                    {
                        return String.Format("Raw Word ({0} contains an invalid Prefix Formatting Tag ({1}); ", word, code);
                    }
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Allowed suffixes: one of . ? ! , ' -, two-character ones such as ".'" "?," "!'", or
        /// three-character "?'," "!',". Lookups are substring searches in "~"-separated lists, so
        /// fragments crossing a "~" would also match.
        /// </summary>
        private static bool SuffixIsValid(string suffix)
        {
            if (suffix.Length == 0)
                return true;
            if (suffix.Length == 1) {
                return ".?!,'-".IndexOf(suffix) >= 0;
            }
            if (suffix.Length == 2) {
                return ".'~'.~?'~?,~!'~!,".IndexOf(suffix) >= 0;
            }
            if (suffix.Length == 3) {
                return "?',~!',".IndexOf(suffix) >= 0;
            }

            return false;
        }

        private static string ContainsUnexpectedCharacters(string text, string regExForExpectedCharacters)
        {
            if (text.Length > 0) {
                MatchCollection matches = Regex.Matches(text, regExForExpectedCharacters);
                if (matches.Count > 0) {
                    var result = String.Empty;
                    foreach (Match match in matches) {
                        result = result + match.Value + " ";
                    }
                    return result;
                }
            }

            return String.Empty;
        }

        public static string ValidateRawMetaDataString(string metaDataString)
        {
            List<string> tokens = ParseMetaDataString(metaDataString);
            // Rejoining the brace tokens must reproduce the input exactly, so any text outside
            // {..} is reported.
            string combination = String.Join(String.Empty, tokens.ToArray());

            if (combination != metaDataString)
                return String.Format("MetaData string {0} has unparsed characters: {1}", metaDataString, combination);

            bool verbAlreadyPresent = false;
            bool participleAlreadyPresent = false;
            bool hasInfinitive = false;
            bool hasSeparatedObject = false;
            bool hasSubjectObjectVoice = false;

            foreach (string item in tokens) {
                // Counts are stripped before checking, so "{2:U42}" is validated as "{U42}".
                string toValidate = PreProcessMetaDataString(item).Text;

                if (IsNonStandardUsageTag(toValidate)) {
                    string error = ValidateNonStandardUsageString(toValidate, metaDataString);
                    if (error.Length > 0)
                        return error;
                } else if (IsIndexCardTag(toValidate)) {
                    string error = ValidateIndexCardString(toValidate, metaDataString);
                    if (error.Length > 0)
                        return error;
                } else {
                    if (!_grammarTokenParser.IsMatch(toValidate))
                        return String.Format("Invalid grammar token ({0}) in grammar string ({1}).", toValidate, metaDataString);

                    // "{}" and shorter are rejected as empty items.
                    if (toValidate.Length <= 2)
                        return String.Format("Invalid grammar token ({0}) in grammar string ({1}); item appears to be empty.", toValidate,
                            metaDataString);

                    // Infinitive
                    string infinitiveError = ValidateInfinitive(toValidate, metaDataString);
                    if (infinitiveError.Length > 0) {
                        return infinitiveError;
                    }

                    // Check for multiple verbs in grammar string.

                    try {
                        // Grammar.Parse throws on unknown tokens; that is returned as an error
                        // message rather than propagated.
                        Grammar grammar = Grammar.Parse(toValidate);
                        if (grammar is Verb) {
                            if (verbAlreadyPresent)
                                return String.Format("Invalid grammar string; it contains more than one verb: {0}", metaDataString);
                            verbAlreadyPresent = true;
                        }

                        if (grammar is Pronoun p) {
                            if (p.Style == PronounObjectStyle.Concatenated)
                                hasInfinitive = true;
                            if (p.Style == PronounObjectStyle.SeparateWord)
                                hasSeparatedObject = true;
                            if (p.Style == PronounObjectStyle.None)
                                hasSubjectObjectVoice = true;
                        }

                        if (grammar is Participle) {
                            participleAlreadyPresent = true;
                        }
                    }
                    catch (Exception exc) {
                        var msg = String.Format("Invalid grammar token ({0}) in string ({1}): {2}", toValidate, metaDataString, exc.Message);
                        Debug.WriteLine(msg);
                        return msg;
                    }
                }
            }

            // A verb and a separated object doesn't make sense in Spanish, as the concatenated object pronoun version
            // is required when combining a verb and object pronoun.
            if (verbAlreadyPresent && hasSeparatedObject)
                return String.Format("Invalid grammar string; it contains a verb and an object which is marked SEPARATE: {0}", metaDataString);

            // A verb and a subject pronoun or a object pronoun voice does not make sense.
            if (verbAlreadyPresent && hasSubjectObjectVoice)
                return String.Format("Invalid grammar string; it contains a verb and a SUBJECT object: {0}", metaDataString);

            return String.Empty;
        }

        private static string ValidateIndexCardString(string item, string context)
        {
            var result = String.Empty;
            try {
                ParseIndexCardId(item);
            } catch (Exception exc) {
                result = String.Format("Invalid IndexCard token ({0}) in string ({1}): {2}", item, context, exc.Message);
                Debug.WriteLine(result);
                return result;
            }

            return result;
        }

        private static string ValidateNonStandardUsageString(string item, string context)
        {
            var result = String.Empty;
            try {
                ParseNonStandardUsageId(item);
            } catch (Exception exc) {
                result = String.Format("Invalid NonStandardUsageId token ({0}) in string ({1}): {2}", item, context, exc.Message);
                Debug.WriteLine(result);
                return result;
            }

            return result;
        }

        private static string ValidateInfinitive(string item, string grammarString)
        {
            // Parentheses are how an infinitive is written inside a grammar item; without any
            // there is nothing to check.
            if (item.IndexOf(_openingParen) < 0 && item.IndexOf(_closingParen) < 0)
                return String.Empty;

            var opening = item.Count(f => f == '(');
            var closing = item.Count(f => f == ')');
            if (opening != closing) {
                return String.Format("Invalid grammar token ({0}) in string ({1}): unmatched parenthesis.", item, grammarString);
            }

            try {
                var result = Grammar.Parse(item);
                if (!(result is Verb) && !(result is Noun) && !(result is Participle)) {
                    return String.Format("Invalid use of ( ) in a grammar item ({0}) that is not a verb, noun or participle:{1}", item,
                        grammarString);
                }

                if (result.Infinitive.Length > 0) {
                    if (!IsValidInfinitive(result.Infinitive)) {
                        return String.Format("Invalid grammar token ({0}) in string ({1}): invalid infinitive", item, grammarString);
                    }
                }
            }
            catch (Exception exc) {
                var msg = String.Format("Invalid grammar token ({0}) in string ({1}): {2}", item, grammarString, exc.Message);
                return msg;
            }

            return String.Empty;
        }

        public static bool IsValidInfinitive(string infinitive)
        {
            // The infinitive must end in ar, er, ir or accented forms, optionally followed by
            // "se", with no digits before it; e.g. "hablarse" passes and "hablo" fails. The class
            // also accepts "|r".
            return Regex.IsMatch(infinitive, @"\A\D*(([a|e|i|á|é|í]r){1}(se){0,1})\z");
        }

        public static string ValidateSpeakerKey(string speakerKey)
        {
            if (speakerKey.Length != 3)
                return "Speaker key can only be one character delimited by < and >: " + speakerKey;

            if (speakerKey.Substring(0, 1) != _openSpeakerTag || speakerKey.Substring(2, 1) != _closeSpeakerTag)
                return "Speaker key must be delimited bt < and >: " + speakerKey;

            // The middle character must be a single capital A-Z, so "<a>" or "<1>" fail.
            if (!Regex.IsMatch(speakerKey.Substring(1, 1), @"[A-Z]"))
                return "Speaker key can contain only one captal letter, A-Z: " + speakerKey;

            return String.Empty;
        }

        public static string ValidateRawTranslation(string token)
        {
            Match match = GetTranslationMatch(token);
            // Regex match Captures always has one capture on success, so the comparison with the
            // whole token below is what rejects extra or trailing text.
            if (match.Captures.Count > 1)
                return "Translation string has more than one capture (invalid): " + token;
            if (match.Value != token)
                return String.Format("Translation is invalid: capture ( {0} ) should equal token ( {1} ).", match.Value, token);

            // "[]" has no content and fails here; shorter tokens also fail.
            if (token.Length < 3)
                return "Translation must be at least one character delimited by [ and ]: " + token;

            string translation = match.Groups["content"].Value.Trim();

            // Content is letters, spaces, parentheses, apostrophes, commas and hyphens only;
            // digits and the "n:" count were removed by the content group.
            if (!Regex.IsMatch(translation, @"\A[ \p{L}(',)\-]+\z"))
                return "Translation must be delimited by [ and ] and contain only letters, apostrophes, commas and spaces; ( and ) can also be used: " +
                       token;

            return String.Empty;
        }

        #endregion Paragraphs
    }
}
