/*
 * Edits a parsed lexical text file held by a LexicalTextFileReader and writes it back. The
 * constructor copies every word form from the reader into WordForms. Span changes then rewrite the
 * word-index lists of translations and grammar items and the word forms they cover, while header
 * and paragraph updates replace parsed objects inside the reader. Save writes the file, has the
 * reader reload it and rebuilds WordForms from the new state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using ConversationBase;

namespace IxriRel
{
    public class LexicalTextFileEditor
    {
        #region Fields

        private LexicalTextFileReader _lexicalReader;

        #endregion

        #region Constructor

        public LexicalTextFileEditor(LexicalTextFileReader reader)
        {
            _lexicalReader = reader;

            Load();
        }

        #endregion

        #region Methods

        public LexicalTextFileReader Reader
        {
            get
            {
                return _lexicalReader;
            }
        }

        public void ChangeTranslationSpan(int wordFormIndex, int newSpan)
        {
            WordForm wf = _lexicalReader[wordFormIndex];

            if(wf.Translation == null) throw new ApplicationException("The specified WordForm must have a Translation object to used with this method.");

            ChangeLexicalItemSpan(wf, wf.Translation, newSpan);
        }

        /// <summary>
        /// A negative grammar index passes this check and throws from the list instead.
        /// </summary>
        public void ChangeGrammarSpan(int wordFormIndex, int grammarItemIndex, int newSpan)
        {
            WordForm wf = _lexicalReader[wordFormIndex];

            if (grammarItemIndex >= wf.GrammarItems.Count)
                throw new ApplicationException("The specified WordForm does not have a Grammar Item with index " + grammarItemIndex);

            var gi = wf.GrammarItems.Count == 0 ? null : wf.GrammarItems[grammarItemIndex];

            if(gi == null) throw new ApplicationException("The specified GrammarItem is null and the span can only apply to an existing item.");

            ChangeLexicalItemSpan(wf, gi, newSpan);
        }

        /// <summary>
        /// Load assigns a new collection, so after Save anyone holding the old collection must read
        /// this property again.
        /// </summary>
        public ObservableCollection<WordForm> WordForms { get; private set; }

        public void Save()
        {
            WriteToFile();
            
            _lexicalReader.Reload();
            Load();
        }

        public void WriteToFile()
        {
            WriteToFile(_lexicalReader.Filename);
        }

        /// <summary>
        /// Overwrites the file in Windows-1252 with the header, every paragraph of every section in
        /// order, then a "[z]" end line.
        /// </summary>
        public void WriteToFile(string filespec)
        {
            using (var sw = new StreamWriter(filespec, false, System.Text.Encoding.GetEncoding(1252)))
            {
                // The reader splits lines on CRLF, so every platform writes CRLF.
                sw.NewLine = "\r\n";
                sw.WriteLine(_lexicalReader.Header.ToString());

                foreach (var section in _lexicalReader.Sections)
                {
                    foreach (var paragraph in section.Paragraphs)
                    {
                        sw.WriteLine(paragraph.ToString());
                    }
                }

            	sw.WriteLine("[z]");
            }
        }

        /// <summary>
        /// Unchanged text returns true without parsing; text that TextHeader rejects is logged,
        /// returns false and leaves the existing header in place.
        /// </summary>
        public bool UpdateHeader(string text)
        {
            if (text != _lexicalReader.Header.ToString())
            {
                try
                {
                    var header = new TextHeader(text);

                    _lexicalReader.Header = header;
                    return true;
                }
                catch(Exception ex) 
                {
                    ConversationLogger.LogError(ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An index equal to the paragraph count appends; a lower index replaces the paragraph, or
        /// removes it when the text is null or empty; a higher index logs and returns false. An
        /// out-of-range section returns true with no change.
        /// </summary>
        public bool UpdateParagraph(int section, int paragraph, string paragraphText)
        {
            // Skips the "[z]" end line that WriteToFile appends after the last paragraph.
            if (paragraphText != null && paragraphText.StartsWith("[z]")) return true;

            if (section < _lexicalReader.Sections.Count)
            {
                var textSection = _lexicalReader.Sections[section];
                TextParagraph p;

                int offset = 0;
				if (paragraph == textSection.Paragraphs.Count)
				{
					if (textSection.Paragraphs.Count > 0)
					{
						// New words are numbered after the previous paragraph: if it ends at word
						// 41, the new paragraph starts at 42, and in an empty section it starts at
						// 0.
						offset = textSection.Paragraphs[paragraph - 1].WordEndingIndex + 1;
					}
					try
					{
						p = new TextParagraph(paragraphText, offset, _lexicalReader.Validator);
						textSection.Paragraphs.Add(p);
						// The section now ends with the new paragraph's last word.
						textSection.WordEndingIndex = p.WordEndingIndex;
						return true;
					}
					catch (Exception ex)
					{
						ConversationLogger.LogError(ex);
						return false;
					}
				}

                if (paragraph < textSection.Paragraphs.Count)
                {
                    var current = textSection.Paragraphs[paragraph];

                    // Text equal to the current rendering returns true without reparsing.
                    if (paragraphText != current.ToString())
                    {
                        if (String.IsNullOrEmpty(paragraphText))
                        {
                            textSection.Paragraphs.RemoveAt(paragraph);
                            return true;
                        }

						if (paragraph > 0) offset = textSection.Paragraphs[paragraph - 1].WordEndingIndex + 1;

                        try
                        {
                            p = new TextParagraph(paragraphText, offset, _lexicalReader.Validator);
                            textSection.Paragraphs[paragraph] = p;
                            return true;
                        }
                        catch (Exception ex)
                        {
                            ConversationLogger.LogError(ex);
                            return false;
                        }
                    }
                }
                else
                {
                    ConversationLogger.LogError(new ApplicationException("UpdateParagraph failed: paragraph index too high: " + paragraph.ToString()));

                    return false;
                }
            }
            return true;
        }

        #region Private methods

        /// <summary>
        /// Assumes the item's indexes run contiguously from the first to the last. An item with
        /// none is first seeded with the word form's starting index, except a translation with
        /// empty text, which is left unchanged. Shrinking keeps the first newSpan indexes and
        /// clears the dropped words; growing gives each new word the same Translation object or
        /// Grammar instance. Example: [10] with newSpan 3 becomes [10, 11, 12], and [10, 11, 12]
        /// with newSpan 1 becomes [10], with words 11 and 12 given fresh empty translations.
        /// </summary>
        private void ChangeLexicalItemSpan(WordForm wordForm, LexicalItem lexicalItem, int newSpan)
        {
            if (lexicalItem.WordFormIndexes.Count == 0)
            {
                if (lexicalItem is Translation)
                {
                    if (wordForm.Translation.Text.Length == 0) return;
                }

                lexicalItem.WordFormIndexes.Add(wordForm.WordStartingIndex);
            }

            var baseIndex = lexicalItem.WordFormIndexes[0];
            var endIndex = lexicalItem.WordFormIndexes[lexicalItem.WordFormIndexes.Count() - 1];

            var currentSpan = lexicalItem.WordFormIndexes.Count();

            if (newSpan < currentSpan)
            {
                // The list is rebuilt from scratch; a newSpan of 0 or less leaves it empty and
                // clears every word it covered.
                lexicalItem.WordFormIndexes.RemoveAll(t => true);

                for (int i = baseIndex; i <= endIndex; i++)
                {
                    if (i <= baseIndex + newSpan - 1)
                    {
                        lexicalItem.WordFormIndexes.Add(i);
                    }
                    else
                    {
                        if (lexicalItem is Translation)
                        {
                            _lexicalReader[i].Translation = new Translation();
                        }
                        else if (lexicalItem is Grammar)
                        {
                            // Grammar items are matched by their rendered text, so any item on
                            // that word with the same ToString is removed.
                            _lexicalReader[i].GrammarItems.RemoveAll(e => e.ToString().Equals(lexicalItem.ToString()));
                        }
                    }
                }
            }

            if (newSpan > currentSpan)
            {
                for (int i = baseIndex; i <= baseIndex + newSpan - 1; i++)
                {
                    if (i > endIndex)
                    {
                        if (lexicalItem is Translation)
                        {
                            _lexicalReader[i].Translation = wordForm.Translation;
                        }
                        else if (lexicalItem is Grammar)
                        {
                            _lexicalReader[i].GrammarItems.Add((Grammar)lexicalItem);
                        }

                        lexicalItem.WordFormIndexes.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// Reads word forms by index, from 0 to the reader's WordCount minus one.
        /// </summary>
        private void Load()
        {
            int wordCount = _lexicalReader.WordCount;
            WordForms = new ObservableCollection<WordForm>();

            for (int i = 0; i < wordCount; i++)
            {
                var wf = _lexicalReader[i];
                WordForms.Add(wf);
            }
        }

        #endregion

        #endregion
    }
}
