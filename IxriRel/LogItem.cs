/*
 * Base class for log entries. It stamps each item with its level and the time since the session
 * start, and turns items into log strings and back. ToString yields a level token followed by
 * fields, each ending in a single-character delimiter. ToLogString puts the level token before
 * base64 of that text; ToPlainString leaves the text unencoded. Subclasses append their fields in
 * ToString and rebuild themselves through ParseLogString, which strips the outer token, decodes
 * and splits. Most failures go to LogPersistor.EnsureErrorLogged instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxriRel
{
    public class LogItem
    {
        /// <summary>
        /// Splitting uses ToCharArray, so every character in this string acts as a separator. It
        /// must stay a single character for the field counts in ParseLogString to hold.
        /// </summary>
        protected static string _delimiterThatsLikelySafe = "\u009D";
        private const string _levelTokenDelimiter = "|";
        /// <summary>
        /// One decoder instance is shared by every base64Decode call.
        /// </summary>
        protected static Decoder _utf8Decode = new UTF8Encoding().GetDecoder();

        protected LogItem() { }

        public ConversationLogLevel Level { get; protected set; }
        public TimeSpan Occurred { get; protected set; }

        internal bool IsPersisted { get; set; }

        public override string ToString()
        {
            // Seconds are rounded to three places, so 1.23456 s is written as 1.235 and reads back
            // as 1.235 s. The string starts with the level token and ends with a delimiter.
            // Splitting it therefore gives the token first, the seconds second and an empty string
            // last.
            return GetLevelToken(Level) + Delimiter + Math.Round(Occurred.TotalSeconds, 3) + Delimiter;
        }

        public static ConversationLogLevel LevelFromToken(string logString)
        {
            try
            {
                // A token is the level number followed by '|', with the '|' at index 1 to 3, so
                // level numbers of one to three digits are accepted.
                var tokenPos = logString.IndexOf(_levelTokenDelimiter);
                if (tokenPos > 0 && tokenPos < 4)
                {
                    var levelValue = logString.Substring(0, tokenPos);
                    return (ConversationLogLevel)Enum.Parse(typeof(ConversationLogLevel), levelValue);
                }
                throw new ApplicationException("Data not tokenized for log level; only LogStrings should be passed to this method: " + logString);
            }
            catch (Exception ex)
            {
                PersistLoggingException(ex);
                return ConversationLogLevel.LoggingError;
            }
        }

        // LogString is the data reconstructed from persistance
        // that will need to create a new LogItem subclass.
        public string ToLogString()
        {
            try
            {
                // ToString already begins with the level token, so the token appears once in plain
                // text and again inside the encoded part. RemoveLevelToken later strips only the
                // outer one.
                return GetLevelToken(Level) + base64Encode(ToString());
            }
            catch (Exception ex)
            {
                PersistLoggingException(ex);
                return GetLevelToken(ConversationLogLevel.LoggingError) + ToString();
            }
        }

        public virtual string ToPlainString()
        {
            try
            {
                // The result stays unencoded and still contains the delimiter character, which is
                // how FileLogReader recognizes this form.
                return GetLevelToken(Level) + ToString();
            }
            catch (Exception ex)
            {
                PersistLoggingException(ex);
                return GetLevelToken(ConversationLogLevel.LoggingError) + ToString();
            }
        }

        protected void InitializeBaseProperties(ConversationLogLevel itemLevel)
        {
            // Occurred is relative to ConversationLogger.SessionStart. Readers add it to their own
            // session start to get a clock time.
            Occurred = DateTime.Now.Subtract(ConversationLogger.SessionStart);
            Level = itemLevel;
        }

        protected internal static string Delimiter { get { return _delimiterThatsLikelySafe; } }

        protected static string GetLevelToken(ConversationLogLevel level)
        {
            return ((int)level) + _levelTokenDelimiter;
        }

        protected static string RemoveLevelToken(string data)
        {
            var tokenPos = data.IndexOf(_levelTokenDelimiter);
            if (tokenPos > 0 && tokenPos < 4)
            {
                return data.Substring(tokenPos + 1);
            }
            // Should not happen, but throwing adds complexity
            // unnecessarily.
            return data;
        }

        protected static List<string> ParseLogString(ConversationLogLevel level, string logString)
        {
            var data = RemoveLevelToken(logString);
            // For an error item, the decoded text is the token, the seconds, the error text, the
            // stack and a trailing delimiter. Splitting it gives five parts, the last one empty. A
            // debug item's four fields give seven parts.
            string[] parsedToArray = base64Decode(data).Split(Delimiter.ToCharArray());
            int countToExpect = 0;
            switch (level)
            {
                // Base Properties, Errors, User Action
                case ConversationLogLevel.Errors:
                case ConversationLogLevel.UserAction:
                    countToExpect = 5;
                    break;
                // Base Properties, Message, MethodName, MethodArgs, MethodCallStack
                case ConversationLogLevel.Debug:
                    countToExpect = 7;
                    break;
                // Recording a Logging Error, but tokenized since unknown level
                case ConversationLogLevel.LoggingError:
                    break;
            }

            // A logging error's count is unknown, so it is not checked.
            if(countToExpect > 0 && parsedToArray.Length != countToExpect)
                PersistLoggingException(new ApplicationException("Split of delimited Log String failed to return the correct number of items."), data);

            return parsedToArray.ToList();
        }

        protected static string base64Encode(string data)
        {
            try
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
            }
            catch (Exception ex)
            {
                // Wraps the failure together with the input text, so the logged error shows what
                // could not be encoded.
                throw new ApplicationException("Error: " + ex.Message + "(" + (data ?? string.Empty) + ")", ex);
            }
        }

        protected static string base64Decode(string data)
        {
            try
            {
                var bytes = Convert.FromBase64String(data); 
                var chars = new char[_utf8Decode.GetCharCount(bytes, 0, bytes.Length)]; 
                _utf8Decode.GetChars(bytes, 0, bytes.Length, chars, 0); 
                return new string(chars); 
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error: " + ex.Message + "(" + (data ?? string.Empty) + ")", ex);
            }
        }

        protected static void PersistLoggingException(Exception ex)
        {
            PersistLoggingException(ex, string.Empty);
        }
        
        protected static void PersistLoggingException(Exception ex, string data)
        {
            LogPersistor.EnsureErrorLogged(ex, data);
        }
    }

}
