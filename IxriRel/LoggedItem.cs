/*
 * Display form of one entry read back from a log. It flattens the LogItem subclasses into common
 * fields with absolute times.
 */
using System;

// ReSharper disable once CheckNamespace
namespace IxriRel
{
    public class LoggedItem
    {
        /// <summary>
        /// Used for readable error blocks. The level is fixed to Errors, TimeLogged is the session
        /// start plus the elapsed time, and TimePersisted stays at its default.
        /// </summary>
        public LoggedItem(DateTime sessionStart, TimeSpan occurred)
        {
            Level = ConversationLogLevel.Errors;
            TimeLogged = sessionStart.Add(occurred);
            SessionStart = sessionStart;
        }

        /// <summary>
        /// Used for read failures. Only Data and TimePersisted are set, so TimeLogged stays at its
        /// default.
        /// </summary>
        public LoggedItem(string data, DateTime timePersisted)
        {
            Data = data;
            TimePersisted = timePersisted;
            Level = ConversationLogLevel.Errors;
        }

        public LoggedItem(LogItem logItem, DateTime logSessionStart)
        {
            // Each level is cast to its matching subclass, so a LogItem whose level does not match
            // its type throws InvalidCastException. A level not listed here throws
            // ArgumentOutOfRangeException.
            switch (logItem.Level)
            {
                case ConversationLogLevel.None:
                    Data = "Unknown; missing LogItem type";
                    break;
                case ConversationLogLevel.LoggingError:
                    var logErrorItem = (LogItemLoggingError)logItem;
                    Data = logErrorItem.Data;
                    break;
                case ConversationLogLevel.Errors:
                    var errorItem = (LogItemError)logItem;
                    Data = errorItem.ErrorString;
                    CallStack = errorItem.ErrorCallStack;
                    break;
                case ConversationLogLevel.Debug:
                    var debugItem = (LogItemDebug)logItem;
                    Data = debugItem.Message;
                    CallStack = debugItem.MethodCallStack;
                    Method = debugItem.MethodName;
                    MethodArgs = debugItem.MethodArgs;
                    break;
                case ConversationLogLevel.UserAction:
                    var userItem = (LogItemUserAction)logItem;
                    Data = userItem.UserActionInfo;
                    // The name of the user action value becomes Method.
                    Method = userItem.UserAction.ToString();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            Level = logItem.Level;
            TimeLogged = logSessionStart.Add(logItem.Occurred);
            // Both times are the same here: the session start plus the item's Occurred.
            TimePersisted = TimeLogged;
            Item = logItem;
        }

        public string Data { get; set; }
        public string EnvironmentData { get; set; }
        public ConversationLogLevel Level { get; private set; }
        public string CallStack { get; set; }
        public string Method { get; private set; }
        public string MethodArgs { get; private set; }
        public LogItem Item { get; private set; }
        public DateTime SessionStart { get; private set; }
        public DateTime TimeLogged { get; private set; }
        public DateTime TimePersisted { get; private set; }
        public string Filespec { get; set; }
        public LogItemPersistanceSource Source { get; set; }
    }
}
