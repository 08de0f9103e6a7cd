/*
 * Log entry recording a failure of logging itself. It holds raw text and turns into the level
 * token followed by that text, with no delimiters.
 */
using System;

namespace IxriRel
{
    class LogItemLoggingError: LogItem
    {
        public LogItemLoggingError(Exception ex)
        {
            var unpacker = new ExceptionUnpacker(ex);
            InitializeBaseProperties(ConversationLogLevel.LoggingError);
            Data = unpacker.Message + " | " + unpacker.StackTrace;
        }

        public LogItemLoggingError(string data)
        {
            InitializeBaseProperties(ConversationLogLevel.LoggingError);
            Data = data ?? string.Empty;
        }

        public string Data { get; private set; }

        public static LogItem CreateFromLogString(string rawData)
        {
            // The raw string is kept whole, token included, because its field layout is unknown.
            return new LogItemLoggingError(rawData);
        }

        public override string ToString()
        {
            return GetLevelToken(Level) + Data;
        }

    }
}
