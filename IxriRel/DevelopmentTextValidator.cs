/*
 * Writes validation failures to a log file during development. Each Validate override runs the
 * matching TextParserHelpers check, which returns an empty string on success or a message on
 * failure, and failures are appended to OutputFilespec through LogValidationResult. A flag makes
 * the first entry after TextFilespec changes, or after Clear, follow a timestamped header that
 * names the text file; the same flag drives ErrorsLogged.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace IxriRel
{
    public class DevelopmentTextValidator : TextValidator
    {
        #region Fields
        
        /// <summary>
        /// Set once the header for the current TextFilespec is written; reset by Clear and by
        /// setting TextFilespec.
        /// </summary>
        private bool _textFilespecLogged = false;

        #endregion

        #region Properties

        /// <summary>
        /// True once any entry has been logged since the last reset, because writing an entry sets
        /// the flag.
        /// </summary>
        public virtual bool ErrorsLogged
        {
            get { return _textFilespecLogged; }
        }

        #endregion

        #region Methods

        public void ShowResults()
        {
            if (File.Exists(this.OutputFilespec))
                Process.Start("Notepad.exe", this.OutputFilespec);
        }

        /// <summary>
        /// Deleting the file and resetting the flag together make the next entry start a fresh file
        /// with its header.
        /// </summary>
        public virtual void Clear()
        {
            if (File.Exists(this.OutputFilespec))
            {
                File.Delete(this.OutputFilespec);
            }

            _textFilespecLogged = false;
        }

        public override string TextFilespec
        {
            get
            {
                return base.TextFilespec;
            }
            set
            {
                base.TextFilespec = value;
                _textFilespecLogged = false;
            }
        }

        public override string OutputFilespec
        {
            get
            {
                return base.OutputFilespec;
            }
            set
            {
                base.OutputFilespec = value;

                // A path with no folder part also throws: GetDirectoryName("log.txt") is empty and
                // Directory.Exists of an empty string is false. The check runs after the base
                // assignment.
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(value)))
                {
                    throw new ApplicationException("TextValidator log folder does not exist! " + value);
                }
            }
        }

        public override bool ValidateSpeakerKey(string token)
        {
            string result = TextParserHelpers.ValidateSpeakerKey(token);

            if (result.Length > 0)
            {
                LogValidationResult(TextValidationType.SpeakerKey, result);
                return false;
            }
            return true;
        }

        public override bool ValidateRawTranslation(string token)
        {
            string result = TextParserHelpers.ValidateRawTranslation(token);

            if (result.Length > 0)
            {
                LogValidationResult(TextValidationType.RawTranslation, result);
                return false;
            }
            return true;
        }

        public override bool ValidateRawWord(string token)
        {
            string result = TextParserHelpers.ValidateRawWord(token);

            if (result.Length > 0)
            {
                LogValidationResult(TextValidationType.RawWord, result);
                return false;
            }
            return true;
        }

        public override bool ValidateMetaDataString(string token)
        {
            string result = TextParserHelpers.ValidateRawMetaDataString(token);

            if (result.Length > 0)
            {
                // Metadata failures are logged under the GrammarString type.
                LogValidationResult(TextValidationType.GrammarString, result);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logs nothing when the strings are equal; otherwise three lines name the calling method
        /// and both values.
        /// </summary>
        public override void AssertAreEqual(string one, string two)
        {
            if (one != two)
            {
                LogValidationResult(TextValidationType.ParsingError, "Assertion Failure (unequal) FROM: " + GetCaller(3));
                LogValidationResult(TextValidationType.ParsingError, " 1 >> " + one);
                LogValidationResult(TextValidationType.ParsingError, " 2 >> " + two);
            }
        }

        /// <summary>
        /// Frame 0 is GetCaller itself, so depth 3 from AssertAreEqual reads frames[2], the method
        /// that called AssertAreEqual. Only the first four space-separated words of that frame's
        /// text are kept, and a depth beyond the stack gives an empty string.
        /// </summary>
        protected static string GetCaller(int stackDepth)
        {
            var outputBuilder = string.Empty;

            var trace = new StackTrace();
            var frames = trace.GetFrames();

            if (stackDepth <= frames.Length)
            {
                var chunkList = frames[stackDepth - 1].ToString().Split(' ').ToList();
                var t = string.Join(" ", chunkList.Take(4).ToArray());
                outputBuilder += t;
            }

            return outputBuilder;
        }

        protected virtual void LogValidationResult(TextValidationType type, string result)
        {
            if (string.IsNullOrEmpty(result)) return;

            var title = type + ": " + result;

            // Opens the file in append mode for each entry, creating it if absent, so each entry
            // is on disk when the call returns.
            using (StreamWriter sw = new StreamWriter(this.OutputFilespec, true, Encoding.Default))
            {
                if (!_textFilespecLogged)
                {
                    sw.WriteLine("TEXT FILE: " + DateTime.Now.ToString() + " : " + this.TextFilespec);
                    sw.WriteLine(@"----------------------------------------------------");

                    _textFilespecLogged = true;
                }

                sw.WriteLine(title);
            }
        }

        #endregion
    }
}
