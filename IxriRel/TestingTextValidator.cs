/*
 * Validator that keeps its messages in a list in memory. Each Validate method runs the matching
 * TextParserHelpers check, which returns an empty string when the token passes. A non-empty
 * message is logged as "type: message" and the method returns false. ErrorsLogged is true once any
 * entry exists, and Clear empties the list.
 */
namespace IxriRel
{
    public class TestingTextValidator : DevelopmentTextValidator
    {
        public TestingTextValidator()
        {
            ValidationErrors = new System.Collections.Generic.List<string>();
        }

        public System.Collections.Generic.List<string> ValidationErrors { get; private set; }

        public override void Clear() { ValidationErrors.Clear(); }

        public override bool ErrorsLogged { get { return ValidationErrors.Count > 0; } }

        public override string OutputFilespec
        {
            get { return base.OutputFilespec; }
            set
            {
                // The value is still stored in the base class, but setting it also logs a
                // parsing-error entry.
                base.OutputFilespec = value;
                LogValidationResult(TextValidationType.ParsingError,
                    "The TestingTextValidator does not use the OutputFilespec.");
            }
        }

        public override bool ValidateSpeakerKey(string token)
        {
            var t = TextParserHelpers.ValidateSpeakerKey(token);
            if (t.Length > 0)
            {
                LogValidationResult(TextValidationType.SpeakerKey, t);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares with string equality; a mismatch logs three entries: the caller line, then each
        /// value.
        /// </summary>
        public override void AssertAreEqual(string one, string two)
        {
            if (one != two)
            {
                LogValidationResult(TextValidationType.ParsingError,
                    "Assertion Failure (unequal) FROM: " + GetCaller(3));
                LogValidationResult(TextValidationType.ParsingError, " 1 >> " + one);
                LogValidationResult(TextValidationType.ParsingError, " 2 >> " + two);
            }
        }

        public override bool ValidateMetaDataString(string token)
        {
            var t = TextParserHelpers.ValidateRawMetaDataString(token);
            if (t.Length > 0)
            {
                LogValidationResult(TextValidationType.GrammarString, t);
                return false;
            }

            return true;
        }

        public override bool ValidateRawTranslation(string token)
        {
            var t = TextParserHelpers.ValidateRawTranslation(token);
            if (t.Length > 0)
            {
                LogValidationResult(TextValidationType.RawTranslation, t);
                return false;
            }

            return true;
        }

        public override bool ValidateRawWord(string token)
        {
            var t = TextParserHelpers.ValidateRawWord(token);
            if (t.Length > 0)
            {
                LogValidationResult(TextValidationType.RawWord, t);
                return false;
            }

            return true;
        }

        protected override void LogValidationResult(TextValidationType type, string result)
        {
            // Null or empty results are dropped, so they never make ErrorsLogged true.
            if (string.IsNullOrEmpty(result)) return;
            var t = type + ": " + result;
            ValidationErrors.Add(t);
        }
    }
}
