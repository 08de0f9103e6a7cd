/*
 * Debug log entry carrying a message, a method name, method arguments and a call stack. It can be
 * rebuilt from an encoded log string.
 */
using System;
using System.Collections.Generic;

namespace IxriRel
{
    public class LogItemDebug : LogItem
    {
        public LogItemDebug(string message, string methodName, string methodArgs, string methodCallStack)
        {
            InitializeBaseProperties(ConversationLogLevel.Debug);
            MethodName = methodName ?? string.Empty;
            Message = message ?? string.Empty;
            MethodArgs = methodArgs ?? string.Empty;
            MethodCallStack = methodCallStack ?? string.Empty;
        }

        public string Message { get; private set; }
        public string MethodName { get; private set; }
        public string MethodArgs { get; private set; }
        public string MethodCallStack { get; private set; }

        public override string ToString()
        {
            // Appends four fields, so a split gives seven parts, the last one empty.
            return base.ToString() + Message + Delimiter + MethodName + Delimiter + MethodArgs + Delimiter + MethodCallStack + Delimiter;
        }

        public static LogItem CreateFromLogString(string rawData)
        {
            try
            {
                // A string for another level is kept whole as a logging-error item instead of
                // being parsed as debug.
                if (LevelFromToken(rawData) != ConversationLogLevel.Debug)
                    return LogItemLoggingError.CreateFromLogString(rawData);

                List<string> parsedItems = ParseLogString(ConversationLogLevel.Debug, rawData);

                // The seconds field becomes ticks at ten million per second: "1.5" gives
                // 15,000,000 ticks, which is 1.5 s.
                var occurred = new TimeSpan(Convert.ToInt64(10000000 * Convert.ToDouble(parsedItems[1])));
                var message = parsedItems[2];
                var method = parsedItems[3];
                var methodArgs = parsedItems[4];
                var methodCallStack = parsedItems[5];

                // The initializer runs after the constructor. It replaces the Occurred computed
                // from the current time with the logged value.
                return new LogItemDebug(message, method, methodArgs, methodCallStack) { Occurred = occurred };
            }
            catch (Exception ex)
            {
                PersistLoggingException(ex);
                // A failure still yields an item: a logging error holding the exception message
                // and the raw string.
                return LogItemLoggingError.CreateFromLogString(ex.Message + " Data: " + rawData);
            }
        }
    }
}
