/*
 * Loads a conversation text and builds from it a header and one section of paragraphs, with
 * word-forms numbered one after another across the whole body. The text is either read from a file
 * as code page 1252 or passed in as a string. Load cuts out the raw header from the first "[c" to
 * the next "[e]", and checks that the rest ends with the "[z]" body end tag. It then builds a
 * TextHeader and one TextParagraph per CRLF-separated line, handing each paragraph the next free
 * word index and the shared validator. The indexer and GetWord find word-forms by that global
 * index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace IxriRel
{
    public class LexicalTextFileReader
    {
        #region Constants and Enums

        private const string _tagHeaderStart = "[c";
        private const string _tagHeaderEnd = "[e]";
        public const string TagBodyEnd = "[z]";

        #endregion

        #region Readonly & Static Fields

        private readonly ITextValidator _validator;

        #endregion

        #region Constructors

        /// <summary>
        /// Chains to the string constructor, so the file is read and fully parsed before Filename
        /// is set. A missing file throws from ReadTextFile before either constructor body runs.
        /// </summary>
        public LexicalTextFileReader(Uri filepath, ITextValidator validator)
            : this(ReadTextFile(filepath.LocalPath), validator)
        {
            Filename = filepath.LocalPath;
            _validator = validator;
        }

        public LexicalTextFileReader(string text, ITextValidator validator)
        {
            _validator = validator;
            Load(text);
        }

        #endregion

        #region Properties

        public ITextValidator Validator { get { return _validator; } }
        /// <summary>
        /// Delegates to GetWordForm, a linear search through sections and paragraphs that throws
        /// ApplicationException for an index outside every paragraph.
        /// </summary>
        public WordForm this[int index] { get { return GetWordForm(index); } }

        internal string RawHeader { get; private set; }
        internal string RawBody { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing for a reader built from a string, because Filename is only set by the Uri
        /// constructor. Otherwise it replaces RawHeader, RawBody, Header and Sections.
        /// </summary>
        public void Reload()
        {
            if (!string.IsNullOrEmpty(Filename))
            {
                string t = ReadTextFile(Filename);
                Load(t);
            }
        }

        /// <summary>
        /// Reads the whole file as code page 1252 and throws ApplicationException instead of
        /// letting the StreamReader fail when the path does not exist.
        /// </summary>
        private static string ReadTextFile(string filespec)
        {
            if (File.Exists(filespec))
            {
                string t;
                using (var sr = new StreamReader(filespec, Encoding.GetEncoding(1252))) { t = sr.ReadToEnd(); }
                return t;
            }
            else { throw new ApplicationException("File does not exist: " + filespec); }
        }

        public string Filename { get; private set; }
        public List<TextSection> Sections { get; private set; }

        public TextHeader Header { get; set; }
        public string ConversationId { get { return Header.ConversationId; } }

        public int WordCount
        {
            get
            {
                // Each section's count comes from TextData, end minus start plus one.
                int t = Sections.Sum(section => section.WordCount);
                return t;
            }
        }

        /// <summary>
        /// Returns a WordFormSpan with the correct value for the Text property when the word in question actually 
        /// represents multiple word-forms (see: Direct Linking on the wiki).
        /// </summary>
        public WordFormSpan GetWord(WordForm wordForm)
        {
            Translation t = wordForm.Translation;
            // A word-form with empty translation text is returned as a span of just itself.
            if (t.Text == string.Empty)
            {
                return new WordFormSpan
                {
                    Text = wordForm.Text,
                    WordEndingIndex = wordForm.WordEndingIndex,
                    WordStartingIndex = wordForm.WordStartingIndex
                };
            }

            string temp = string.Empty;

            // Walks every index from the first to the last recorded for the translation, joining
            // the words with spaces. Every word-form in that range must carry this same
            // Translation, or it throws. For example, recorded indexes 4 and 6 with words "a",
            // "b", "c" give Text "a b c", start 4 and end 6.
            for (int i = t.WordFormIndexes[0]; i <= t.WordFormIndexes[t.WordFormIndexes.Count - 1]; i++)
            {
                WordForm w = this[i];
                if (w.Translation == t) { temp = temp + w.Text + " "; }
                else
                {
                    throw new ApplicationException("Translation word-form index is corrupted at word-form " + i + "; this word-form has more than one Translation at least one of which is indirect.");
                }
            }

            var ws = new WordFormSpan();
            ws.Text = temp.TrimEnd(' ');
            ws.WordEndingIndex = t.WordFormIndexes[t.WordFormIndexes.Count - 1];
            ws.WordStartingIndex = t.WordFormIndexes[0];

            return ws;
        }

        /// <summary>
        /// Overwrites LexReader.debug.txt on the desktop with one aligned line per word-form. Every
        /// this[i] repeats the linear lookup.
        /// </summary>
        public void DumpDebugInformation()
        {
            string filespec = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                "LexReader.debug.txt");
            using (var sw = new StreamWriter(filespec, false))
            {
                for (int i = 0; i < WordCount; i++)
                {
                    string idx = string.Format("{0,3:0}:p{1,2:0}w{2,3:0}", i, this[i].ParagraphIndex, this[i].SpanIndex);
                    string nim = string.Format("~{0,2}~", this[i].NonStandardUsageId);
                    string lexicalItems = string.Empty;
                    for (int j = 0; j < this[i].GrammarItems.Count; j++)
                    {
                        lexicalItems = lexicalItems + this[i].GrammarItems[j] + "   ";
                    }

                    sw.WriteLine(string.Format("{0}: {1, -16} | {2, -16} | {3, -16} | {4, -16} | {5,-16}   {6,-10}",
                        idx, this[i].Text, this[i].TextWithPunctuation, this[i].Translation, nim, lexicalItems,
                        this[i].FontInfo != null ? this[i].FontInfo.ToString() : string.Empty));
                }
            }
        }

        /// <summary>
        /// Order matters: the header position decides where the body starts, the body end tag is
        /// checked before any parsing, and the header is parsed before the paragraphs. If a later
        /// step throws, the properties set by earlier steps already hold the new values.
        /// </summary>
        private void Load(string text)
        {
            int contentStart;
            RawHeader = ExtractRawHeader(text, out contentStart);
            if (string.IsNullOrEmpty(RawHeader))
            {
                throw new ApplicationException("This Conversation is missing a properly defined Header.");
            }

            // Trailing CR and LF are removed so that a file ending in a line break still ends with
            // the body end tag.
            RawBody = text.Substring(contentStart).TrimEnd('\r', '\n');
            ValiateBody(RawBody);

            Header = new TextHeader(RawHeader);
            ReadBodyTags(RawBody);
        }

        /// <summary>
        /// Narrows to the section, then the paragraph, whose inclusive word range holds the index,
        /// then matches the span's WordStartingIndex. As a side effect it stamps the section,
        /// paragraph and span positions onto the returned word-form.
        /// </summary>
        private WordForm GetWordForm(int wordIndex)
        {
            for (int s = 0; s < Sections.Count(); s++)
            {
                if (wordIndex >= Sections[s].WordStartingIndex && wordIndex <= Sections[s].WordEndingIndex)
                {
                    for (int p = 0; p < Sections[s].Paragraphs.Count(); p++)
                    {
                        if (wordIndex >= Sections[s].Paragraphs[p].WordStartingIndex &&
                            wordIndex <= Sections[s].Paragraphs[p].WordEndingIndex)
                        {
                            for (int w = 0; w < Sections[s].Paragraphs[p].WordCount; w++)
                            {
                                WordForm wordForm = Sections[s].Paragraphs[p].Spans[w];
                                if (wordIndex == wordForm.WordStartingIndex)
                                {
                                    wordForm.SectionIndex = s;
                                    wordForm.ParagraphIndex = p;
                                    wordForm.SpanIndex = w;
                                    return wordForm;
                                }
                            }
                        }
                    }
                }
            }

            throw new ApplicationException("Invalid Text Span index requested: " + wordIndex);
        }

        private static void ValiateBody(string bodyText)
        {
            if (!bodyText.EndsWith(TagBodyEnd) && !bodyText.EndsWith(TagBodyEnd + Environment.NewLine))
            {
                throw new ApplicationException("This Conversation is missing a body end tag.");
            }
        }

        /// <summary>
        /// Empty lines are skipped, and each line gets a trailing space before parsing. Each
        /// paragraph starts right after the previous one's last word, so a first paragraph of 5
        /// words covers 0 to 4 and the next starts at 5. A paragraph with no words ends at its
        /// start minus one, so the next paragraph reuses the same start.
        /// </summary>
        private void ReadBodyTags(string bodyText)
        {
            List<string> tokens = GetParagraphLines(bodyText);

            var paragraphs = new List<TextParagraph>();
            int wordStartingIndex = 0;

            foreach (string token in tokens)
            {
                if (string.IsNullOrEmpty(token)) continue;
                string temp = token + " ";
                var t = new TextParagraph(temp, wordStartingIndex, _validator);
                wordStartingIndex = t.WordEndingIndex + 1;
                paragraphs.Add(t);
            }

            // && binds tighter than ||, so this fails on no paragraphs, or on a single paragraph
            // with no words.
            if (paragraphs.Count() == 0 || paragraphs.Count() == 1 && paragraphs[0].WordCount == 0)
            {
                throw new ApplicationException("This conversation is missing a Body.");
            }

            // Exactly one section is built, covering word 0 through the last paragraph's end.
            Sections = new List<TextSection>();
            var ts = new TextSection
            {
                Paragraphs = paragraphs,
                WordStartingIndex = 0,
                WordEndingIndex = paragraphs[paragraphs.Count() - 1].WordEndingIndex
            };
            Sections.Add(ts);
        }

        private static List<string> GetParagraphLines(string text)
        {
            // ValiateBody has already checked that the tag is present, so IndexOf finds it and the
            // substring keeps everything before its first occurrence.
            int bodyEndTag = text.IndexOf(TagBodyEnd);
            text = text.Substring(0, bodyEndTag);

            if (text.EndsWith(TagBodyEnd))
                text = text.Substring(0, text.Length - TagBodyEnd.Length);

            // Only CRLF separates paragraphs; a lone LF stays inside a line.
            string[] tokens = text.Split(new[] {"\r\n"}, StringSplitOptions.None);

            return tokens.ToList();
        }

        /// <summary>
        /// Returns the header from "[c" through "[e]" inclusive and sets bodyStart just past it.
        /// For "[c12][e]body", "[e]" is at 5, so the header is 8 characters and the body starts at
        /// 8. If either tag is missing, it returns an empty string and bodyStart stays 0. Text
        /// before "[c" is dropped.
        /// </summary>
        private static string ExtractRawHeader(string text, out int bodyStart)
        {
            bodyStart = 0;
            int start = text.IndexOf(_tagHeaderStart, StringComparison.InvariantCulture);
            if (start >= 0)
            {
                int end = text.IndexOf(_tagHeaderEnd, start, StringComparison.InvariantCulture);
                if (end >= start)
                {
                    bodyStart = end + _tagHeaderEnd.Length;
                    return text.Substring(start, end - start + _tagHeaderEnd.Length);
                }
            }
            return string.Empty;
        }

        #endregion
    }
}
