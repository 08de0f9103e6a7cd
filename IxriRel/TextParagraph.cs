/*
 * Parses one speaker line into word-forms numbered from a given global index. Each word-form is
 * linked to the translations, index cards and grammar items named in its markup. New items go into
 * one of three LexicalItemCache instances, along with the number of word-forms they cover. Each
 * word-form, including the one that introduced an item, is then attached to whatever each cache
 * still holds, and each cache is purged before the next word-form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace IxriRel
{
    public class TextParagraph : TextData
    {
        #region Constructors

        public TextParagraph(string lineOfText, int startingWordIndex, ITextValidator validator)
        {
            _validator = validator;

            WordStartingIndex = startingWordIndex;
            // The caches and lists must exist before ReadLineTags runs, which is why they are
            // created here first.
            _grammarItemCache = new LexicalItemCache();
            _translationItemCache = new LexicalItemCache();
            _indexCardCache = new LexicalItemCache();
            Spans = new List<WordForm>();
            Translations = new List<Translation>();
            GrammarItems = new List<Grammar>();
            ReadLineTags(lineOfText);
            // With no spans this is the start minus one, giving a WordCount of 0.
            WordEndingIndex = startingWordIndex + Spans.Count - 1;
        }

        #endregion

        #region Readonly & Static Fields

        private readonly LexicalItemCache _grammarItemCache;
        private readonly LexicalItemCache _translationItemCache;
        private readonly LexicalItemCache _indexCardCache;
        private readonly ITextValidator _validator;

        #endregion

        #region Properties

        public List<WordForm> Spans { get; private set; }
        public List<Translation> Translations { get; private set; }
        public List<Grammar> GrammarItems { get; private set; }

        public string SpeakerKey { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Each word is followed by a space, including the last.
        /// </summary>
        public string GetText()
        {
            var temp = new StringBuilder();
            foreach (WordForm word in Spans) { temp.Append(word.TextWithPunctuation + " "); }
            return temp.ToString();
        }

        private void ReadLineTags(string text)
        {
            int wordIndex = WordStartingIndex;

            // The first three characters are the speaker key; a shorter line makes Substring throw
            // ArgumentOutOfRangeException.
            string token = text.Substring(0, 3);
            // An invalid key leaves the paragraph with no spans and SpeakerKey null.
            if (!_validator.ValidateSpeakerKey(token)) return;

            SpeakerKey = TextParserHelpers.GetSparseTag(token);

            string dialog = TextParserHelpers.GetLineWithoutSpeakerKey(text);

            List<RawWordForm> rawWordForms = TextParserHelpers.ParseParagraph(dialog, _validator);

            foreach (RawWordForm rwf in rawWordForms)
            {
                var wordForm = new WordForm(rwf.WordForm, wordIndex);

                // Translations ==============================================================================

                if (!ExtensionMethods.IsNullOrEmpty(rwf.Translation))
                {
                    RawTranslationItem item = TextParserHelpers.ParseTranslation(rwf.Translation);
                    var translation = new Translation {Text = item.Content};
                    // The translation is cached with the number of word-forms it spans.
                    _translationItemCache.Add(translation, item.WordFormCount);
                    Translations.Add(translation);
                }

                // Meta data ==================================================================================

                if (!string.IsNullOrEmpty(rwf.MetaData))
                {
                    List<string> items = TextParserHelpers.ParseMetaDataString(rwf.MetaData);
                    foreach (string item in items)
                    {
                        WordFormSpan temp = TextParserHelpers.PreProcessMetaDataString(item);
                        // Metadata items are tried in order as non-standard usage ids, then index
                        // cards; anything else is parsed as grammar.
                        if (TextParserHelpers.IsNonStandardUsageTag(temp.Text))
                        {
                            wordForm.NonStandardUsageId = TextParserHelpers.ParseNonStandardUsageId(temp.Text);
                        }
                        else if (TextParserHelpers.IsIndexCardTag(temp.Text))
                        {
                            var ic = new LexicalReference {Id = TextParserHelpers.ParseIndexCardId(temp.Text)};
                            _indexCardCache.Add(ic, temp.WordCount);
                        }
                        else
                        {
                            Grammar t = Grammar.Parse(temp.Text);
                            // Grammar items are also kept in the paragraph-wide list, not only on
                            // their word-forms.
                            GrammarItems.Add(t);
                            _grammarItemCache.Add(t, temp.WordCount);
                        }
                    }
                }

                // ============================================================================================

                int cnt = _translationItemCache.Count;
                // Each cached translation records this word's index, and the word-form's
                // Translation is set in turn, so when several are cached the last one stays on the
                // word-form.
                for (int i = 0; i < cnt; i++)
                {
                    var transItem = (Translation) _translationItemCache[i];
                    Debug.Assert(transItem != null,
                        "There should be no null items in the translation cache since we should be calling Purge below this loop.");
                    transItem.AddWordForm(wordForm.WordStartingIndex);
                    wordForm.Translation = transItem;
                }
                _translationItemCache.Purge();

                // ============================================================================================

                cnt = _indexCardCache.Count;
                // Index cards follow the same pattern, so the last cached card stays on the
                // word-form.
                for (int i = 0; i < cnt; i++)
                {
                    var transItem = (LexicalReference) _indexCardCache[i];
                    Debug.Assert(transItem != null,
                        "There should be no null items in the index card cache since we should be calling Purge below this loop.");
                    transItem.AddWordForm(wordForm.WordStartingIndex);
                    wordForm.IndexCard = transItem;
                }
                _indexCardCache.Purge();

                // ============================================================================================

                cnt = _grammarItemCache.Count;
                // Unlike translations, every cached grammar item is appended to the word-form's
                // list.
                for (int i = 0; i < cnt; i++)
                {
                    var grammarItem = (Grammar) _grammarItemCache[i];
                    Debug.Assert(grammarItem != null,
                        "There should be no null items in the grammar cache since we should be calling Purge below this loop.");
                    grammarItem.AddWordForm(wordForm.WordStartingIndex);
                    wordForm.GrammarItems.Add(grammarItem);
                }
                _grammarItemCache.Purge();

                // ============================================================================================

                Spans.Add(wordForm);
                wordIndex++;
            }
        }

        /// <summary>
        /// Writes the speaker tag followed by each word-form's text, dropping one trailing space.
        /// </summary>
        public override string ToString()
        {
            string temp;

            temp = TextParserHelpers.MakeTag(SpeakerKey, TextTagType.Speaker);

            foreach (WordForm word in Spans) { temp += word.ToString(); }

            if (temp.EndsWith(" ")) return temp.Substring(0, temp.Length - 1);
            return temp;
        }

        #endregion
    }
}
