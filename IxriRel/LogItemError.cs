/*
 * Error log entry holding error text and a call stack. It is built either from an exception chain
 * or from strings, and has both readable and encoded forms.
 */
using System;
using System.Collections.Generic;

namespace IxriRel
{
    public class LogItemError: LogItem
    {
        public LogItemError(Exception ex, string metaData)
        {
            var unpacker = new ExceptionUnpacker(ex);
            // ErrorString is the metadata, a newline, then the numbered "(n):...~~" messages from
            // ExceptionUnpacker. The call stack keeps the same numbering.
            SetProperties(metaData + Environment.NewLine + unpacker.Message, unpacker.StackTrace);
        }

        public LogItemError(string errorString, string errorCallStack, string metaData)
        {
            SetProperties(metaData + Environment.NewLine + errorString, errorCallStack);
        }

        public string ErrorString { get; private set; }
        public string ErrorCallStack { get; private set; }
        
        public override string ToString()
        {
            return base.ToString() + ErrorString + Delimiter + ErrorCallStack + Delimiter;
        }

        public override string ToPlainString()
        {
            var  newline = Environment.NewLine + "|";
            try
            {
                // Each line after the first begins with "|", so FileLogReader's StartsLogItem sees
                // '|' at index 0 and keeps these lines in this item. Newlines inside the error
                // text itself get no such prefix.
                return "PTF:" + ((int)Level) + newline +
                       "Seconds elapsed since start: " + Math.Round(Occurred.TotalSeconds, 3) + newline +
                       ErrorString + newline + ErrorCallStack;
            }
            catch (Exception ex)
            {
                PersistLoggingException(ex);
                return GetLevelToken(ConversationLogLevel.LoggingError) + ToString();
            }
        }

        public static LogItem CreateFromLogString(string rawData)
        {
            try
            {
                if (LevelFromToken(rawData) != ConversationLogLevel.Errors)
                    return LogItemLoggingError.CreateFromLogString(rawData);

                List<string> parsedItems = ParseLogString(ConversationLogLevel.Errors, rawData);

                // The seconds field becomes ticks at ten million per second, as in LogItemDebug.
                var occurred = new TimeSpan(Convert.ToInt64(10000000 * Convert.ToDouble(parsedItems[1])));
                var method = parsedItems[2];
                var data = parsedItems[3];

                // Parts 2 and 3 are the error text and the call stack. Because the metadata is
                // empty, the rebuilt ErrorString is a newline followed by the stored text.
                return new LogItemError(method, data, "") { Occurred = occurred };

            }
            catch (Exception ex)
            {
                PersistLoggingException(ex);
                return LogItemLoggingError.CreateFromLogString(ex.Message + " Data: " + rawData);
            }
        }

        private void SetProperties(string errorString, string errorCallStack)
        {
            // Both constructors call this, so Occurred and Level are set the same way; null
            // strings become empty.
            InitializeBaseProperties(ConversationLogLevel.Errors);
            ErrorString = errorString ?? string.Empty;
            ErrorCallStack = errorCallStack ?? string.Empty;
        }
    }
}
