using System;
using System.Collections.Generic;
using System.Linq;

namespace ConversationBase {
    /// <summary>
    /// Keeps the word-form-known-indexes version of the side text to map temporal speech indexes from
    /// the iterator back onto the bookmarks in the side text.
    /// </summary>
    public class MetaText {
        /// <summary>
        /// The offset of each word form in the text
        /// </summary>
        private readonly List<int> _wordFormLocations;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">The text to analyze</param>
        /// <param name="ignoreAccents">True to ignore accent marks</param>
        public MetaText(string text, bool ignoreAccents) {
            if (ignoreAccents) {
                // When accents are ignored, Text holds the stripped form, and every offset below
                // refers to that form.
                Text = StringHelpers.RemoveAccents(text);
            } else {
                Text = text;
            }

            _wordFormLocations = new List<int>();
            ParseWords();

            WordCount = _wordFormLocations.Count;
        }
        #endregion

        #region Public Property(ies)

        /// <summary>
        /// Gets the text being analyzed
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the number of word forms found in the text
        /// </summary>
        public int WordCount { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieves the index of the first word form located after the specified string index.
        /// If no such word form exists -1 is returned.
        /// </summary>
        /// <param name="stringIndex">The string index to scan for word forms.</param>
        public int GetWordFormIndex(int stringIndex) {
            int wordcount = _wordFormLocations.Count;
            for (int i = 0; i < wordcount; ++i) {
                // The comparison is strictly greater, so an index that falls exactly on a word
                // start returns the following word.
                if (_wordFormLocations[i] > stringIndex) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets the match text from the text.
        /// <param name="searchResult">The location and length of the match</param>
        /// <return>The matching text</return>
        /// </summary>
        public string GetTextMatch(TextSearcherResult searchResult) {
            if (searchResult.MatchOffset > -1 &&
                searchResult.MatchOffset + searchResult.MatchLength <= Text.Length) {
                // The match is trimmed, so the returned text can be shorter than MatchLength.
                return Text.Substring(searchResult.MatchOffset, searchResult.MatchLength).Trim();
            }

            return string.Empty;
        }
        #endregion

        #region Private routines

        /// <summary>
        /// Gets the word forms of the text and their offset locations and puts them in _wordFormLocations.
        /// </summary>
        private void ParseWords() {
            bool wasWordChar = false;
            // Offsets are recorded against the trimmed text, so leading whitespace in Text shifts
            // them relative to Text.
            string trimmedText = Text.Trim();
            int length = trimmedText.Length;
            if (length > 0) {
                for (int i = 0; i < length; ++i) {
                    bool isWordChar = StringHelpers.IsWordEndingBoundary(trimmedText[i]);
                    if (isWordChar) {
                        if (!wasWordChar) {
                            // An offset is recorded only where a run of matching characters
                            // begins, one entry per run.
                            _wordFormLocations.Add(i);
                        }

                        wasWordChar = true;
                    } else {
                        wasWordChar = false;
                    }
                }

                int lastIndex = _wordFormLocations.Count - 1;

                // A text of one word has no boundary, so its end is the only entry.
                if (lastIndex < 0 || _wordFormLocations[lastIndex] < length - 1) {
                    // The final character's index is appended when the last recorded offset lies
                    // before it, so lookups near the end still find an entry.
                    _wordFormLocations.Add(length - 1);
                }
            }
        }
        #endregion
}
}
