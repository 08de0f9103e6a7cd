using System;
using System.Collections.Generic;
using System.Linq;
using ConversationBase;

namespace IxriRel
{
    /// <summary>
    ///     Tracks information about a specific word form, which serves to eliminate guessing what to say when parsing.
    /// </summary>
    public class WordForm : TextData
    {
        #region Standard Text Tags
        private const string TagFormatBold = "b";
        private const string TagFormatItalic = "i";
        private const string TagFormatUnderline = "u";
        private const string TagFormatHyperlink = "h";

        /// <summary>
        /// Starts with a single-word span at wordIndex; the text is split into bare word and
        /// punctuation, and leading formatting codes set FontInfo. ParseWord returning null would
        /// throw here.
        /// </summary>
        public WordForm(string text, int wordIndex)
        {
            WordStartingIndex = wordIndex;
            WordEndingIndex = wordIndex;
            GrammarItems = new List<Grammar>();

            var prefixParse = TextParserHelpers.ParseWord(text);
            Text = prefixParse.Word;
            // Punctuation is kept without the formatting codes, which are stored in FontInfo
            // instead.
            TextWithPunctuation = prefixParse.ToString().Trim();
            FontInfo = new FontInformation();
            Translation = new Translation();

            ReadPrefixFormattingTags(prefixParse.Prefix.LeadingTags);

            NonStandardUsageId = String.Empty;
            IndexCard = null;
        }
        #endregion Standard Text Tags

        public Translation Translation { get; set; }


        public string GrammarString {
            get {
                if (GrammarItems.Count() == 0)
                    return String.Empty;

                // Items are concatenated with nothing in between, e.g. "{NVSF:mf:sg}{U42}".
                var result = GrammarItems.Select(g => g.ToString()).Aggregate((i, j) => i + j);
                return result;
            }
        }
        public string NonStandardUsageId { get; set; }
        public LexicalReference IndexCard { get; set; }

        /// <summary>
        /// If there are multiple Grammar items, the first one is located at WordForm.WordStartingIndex, the other entries are found in the adjacent WordForms that follow.
        /// </summary>
        public List<Grammar> GrammarItems { get; private set;}

        public string Text { get; private set; }
        public string TextWithPunctuation { get; set; }
        public FontInformation FontInfo { get; set; }

        public int SectionIndex { get; set; }
        public int ParagraphIndex { get; set; }
        public int SpanIndex { get; set; }

        public ParsedWordForm GetWordFormParsed()
        {
            var result = new ParsedWordForm {
                WordFormText = Text,
                PrefixPunctuation = GetPrefixPunctuation(),
                SuffixPunctuation = GetSuffixPunctuation()
            };

            return result;
        }

        public override string ToString()
        {
            return GetToStringValue(String.Empty);
        }

        public string ToString(string delimiter)
        {
            return GetToStringValue(delimiter);
        }

        /// <summary>
        /// Produces the tagged form in the order translation, usage, card, grammar, prefix,
        /// formatting, word, suffix, the reverse of what the paragraph parser reads; changing the
        /// order breaks round-tripping.
        /// </summary>
        private string GetToStringValue(string delimiter)
        {
            var result = String.Empty;

            // Translation
            result = result + GetTranslationTag(this) + delimiter;

            // NonStandardUsage
            result = result + GetNonStandardUsageTag(this.NonStandardUsageId) + delimiter;

            // IndexCard
            result = result + GetIndexCardTag(this) + delimiter;

            // GrammarItems
            for (var i = 0; i < GrammarItems.Count; i++)
            {
                result += GetGrammarTag(this, i);
            }

            // PrefixPunctuation
            result = result + delimiter + GetPrefixPunctuation() + delimiter;

            // FontInfo
            result = result + FontInfo.ToString() + delimiter;

            // Text
            result = result + Text + delimiter;

            // SuffixPunctuation
            result = result +  GetSuffixPunctuation() + delimiter;

            // The trailing space is required by the paragraph parser's word terminator.
            result += " "; // delimits the next word form

            return result;
        }
        #region Text Display

        private static string GetNonStandardUsageTag(string id)
        {
            if (id.Length > 0)
            {
                return TextParserHelpers.MakeTag(TextParserHelpers.NonStandardUsageFunctionName + id, TextTagType.MetaData);
            }

            return String.Empty;
        }
        /// <summary>
        ///     Generates a grammar tag for a particular wordForm given a Grammar Item Index.
        /// </summary>
        /// <param name="wordForm"></param>
        /// <param name="grammarItemIndex">The ith Grammar Item whose tag will be returned.</param>
        /// <returns></returns>
        /// <remarks>
        /// Works by determining the number of Word Forms that application of a Grammar item 
        /// requires - for a preceding "verb keeper" pronoun that is 1, for a suffixed 
        /// pronoun it might be 2.  Then it checks to see if the this WordForm of the nth 
        /// Grammar Item is >> FIRST <<  in the group.  If  it is not the first word form in 
        /// the sequence, then the tag is empty, becasue this WordForm instance only manages 
        /// the tags for itself, plus the first WordForm in a sequence.
        /// </remarks>
        public static string GetGrammarTag(WordForm wordForm, int grammarItemIndex)
        {
            if (grammarItemIndex >= wordForm.GrammarItems.Count)
                return String.Empty;

            var item =  wordForm.GrammarItems[grammarItemIndex];
            var wordFormRange = item.WordFormIndexes.Count;

            // Items spanning several word forms are written only once, on their first word form,
            // with a count, e.g. "{NVSI:1p}" over 2 words becomes "{2:NVSI:1p}".
            if (wordFormRange > 1)
            {
                // is the current wordForm the place where the tag should be written?
                if (wordForm.WordStartingIndex == item.WordFormIndexes[0])
                {
                    var tag = item.ToString(); // e.g. {NVSI:1p}
                    return tag.Substring(0, 1) + wordFormRange.ToString() + ":" + tag.Substring(1);
                }
                return String.Empty;
            }
            return item.ToString();
        }

        internal string GetPrefixPunctuation()
        {
            // Prefix is whatever precedes the first occurrence of Text in the punctuated form; if
            // the word's letters also appear earlier in the prefix, the split lands there.
            if (TextWithPunctuation != Text)
            {
                var punctStart = GetStartingPositionOfText();
                if (punctStart > 0)
                {
                    return TextWithPunctuation.Substring(0, punctStart);
                }
            }

            return String.Empty;
        }

        public string GetSuffixPunctuation()
        {
            if (TextWithPunctuation != Text)
            {
                var punctStart = GetStartingPositionOfText();
                // Everything after the word is suffix; when Text is not found the index is -1 and
                // the suffix is taken from Text.Length - 1.
                if (punctStart < TextWithPunctuation.Length)
                {
                    return TextWithPunctuation.Substring(punctStart + Text.Length);
                }
            }
            return String.Empty;
        }

        private static string GetTranslationTag(WordForm wordForm)
        {
            var translation = wordForm.Translation;
            var wordFormRange = translation.WordFormIndexes.Count;

            // A multi-word translation is written only on the first word form in its span,
            // mirroring GetGrammarTag.
            if (wordFormRange > 1)
            {
                // is the current wordForm the place where the tag should be written?
                if (wordForm.WordStartingIndex == translation.WordFormIndexes[0])
                {
                    return translation.ToString();
                }
                return String.Empty;
            }
            return translation.ToString();
        }
        private static string GetIndexCardTag(WordForm wordForm)
        {
            if (wordForm == null) return string.Empty;
            if (wordForm.IndexCard == null) return string.Empty;
            // The card tag is written only on the first word form it covers; WordFormIndexes must
            // hold at least one entry.
            if (wordForm.IndexCard.WordFormIndexes[0] != wordForm.WordStartingIndex) return string.Empty;

            return wordForm.IndexCard.ToString(TextParserHelpers.IndexCardFunctionName.ToCharArray()[0]);
        }
        /// <summary>
        ///     Returns the index within TextWithPunctuation that the WordForm begins.
        /// </summary>
        /// <returns></returns>
        private Int32 GetStartingPositionOfText()
        {
            return TextWithPunctuation.IndexOf(Text);
        }

        private void ReadPrefixFormattingTags(string textWithTags)
        {
            if (textWithTags.Length > 0)
            {
                List<string> tags = TextParserHelpers.ParseFormatting(textWithTags);

                foreach (var tag in tags) {
                    try {
                        switch (tag) {
                        case TagFormatBold:
                            FontInfo.Bold = true;
                            break;
                        case TagFormatItalic:
                            FontInfo.Italic = true;
                            break;
                        case TagFormatUnderline:
                            FontInfo.Underline = true;
                            break;
                        case TagFormatHyperlink:
                            // A hyperlink code stores the letter "h" itself, not a target.
                            FontInfo.Hyperlink = tag;
                            break;
                        }
                    }
                    catch (Exception exc) {
                        throw new ApplicationException("WordForm Tag reading error: " + tag, exc);
                    }
                }
            }
        }
        #endregion Text Display
    }
}
