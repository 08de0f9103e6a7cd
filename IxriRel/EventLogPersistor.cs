using System;
using System.Diagnostics;

namespace IxriRel
{
    public class EventLogPersistor : LogPersistor
    {
        /// <summary>
        /// These are static, so a new instance changes the cap for every writer, and the count
        /// lasts for the whole process.
        /// </summary>
        private static int _maxNumberOfEventLogEntriesPerSession;
        private static int _eventsLoggedCount;
        private static readonly bool _hasPermissionToWriteToEventLog;

        static EventLogPersistor()
        {
            _maxNumberOfEventLogEntriesPerSession = 12;
            // Creating the event source is tried once per process; without permission every write
            // goes to the temp file.
            _hasPermissionToWriteToEventLog = CanWriteToEventLog();
        }

        public EventLogPersistor(int maxNumberOfEventLogEntriesPerSession)
            : base(ConversationLogTarget.EventLog, false)
        {
            _maxNumberOfEventLogEntriesPerSession = maxNumberOfEventLogEntriesPerSession;
        }

        /// <summary>
        /// Persists the LogItem. Exceptions are consumed to avoid an app crash.
        /// </summary>
        /// <param name="logItem">Item to persist.</param>
        /// <returns>True if error was successfully logged.</returns>
        public override bool PersistToLog(LogItem logItem)
        {
            try
            {
                return WriteToEventLog(logItem.ToString());
            }
            catch (Exception ex)
            {
                var itemData = logItem == null ? string.Empty : logItem.ToString();
                EnsureErrorLogged(ex, itemData);
                return false;
            }
        }

        /// <summary>
        /// Writes the text to the Event Log. Exceptions are consumed to avoid an app crash.
        /// </summary>
        /// <param name="text">Text to write.</param>
        /// <returns>True if error was successfully logged.</returns>
        public override bool WriteToLog(string text)
        {
            return WriteToEventLog(text);
        }

        /// <summary>
        /// Writes the text to the Event Log. Exceptions are consumed to avoid an app crash.
        /// </summary>
        /// <param name="message">Text to write.</param>
        /// <returns>True if error was successfully logged.</returns>
        public static bool WriteToEventLog(string message)
        {
            try
            {
                // The count goes up before writing and is compared with greater-than, so with a
                // cap of 12 the first 13 calls are let through.
                if (_eventsLoggedCount > _maxNumberOfEventLogEntriesPerSession)
                {
                    return false;
                }
                _eventsLoggedCount += 1;

                if (_hasPermissionToWriteToEventLog)
                {
                    using (EventLog eventLog = new EventLog())
                    {
                        eventLog.Source = ConversationLogger.EventSourceName;
                        eventLog.WriteEntry(message, EventLogEntryType.Error);
                    }
                    // When the count reaches the cap, one notice entry is written through a
                    // recursive call, which uses the last slot.
                    if(_eventsLoggedCount == _maxNumberOfEventLogEntriesPerSession)
                        WriteToEventLog("Max number of entries reached for this sessions.");
                }
                else
                {
                    // Still returns true, because the message went to the temp file instead.
                    TryToLogErrorToFileInTempFolder(message, "Original target was EventLog, but application does not have permission to write there.");
                }
                return true;
            }
            catch (Exception ex)
            {
                var itemData = message ?? string.Empty;
                TryToLogErrorToFileInTempFolder(ex.Message, itemData);
            }
            return false;
        }

        /// <summary>
        /// Tries to create the appropriate EventSource, returning true if successful or the EventSource already exists.
        /// </summary>
        /// <returns>True if successful or the EventSource already exists.</returns>
        public static bool CanWriteToEventLog()
        {
            return CreateApplicationEventLogSource(ConversationLogger.EventSourceName);
        }

        /// <summary>
        /// Creating an event source usually needs administrative rights; failure is recorded in a
        /// temp file and reported as false.
        /// </summary>
        public static bool CreateApplicationEventLogSource(string source)
        {
            try
            {
                // Must create or have rights to create the event
                if (!EventLog.SourceExists(source))
                    EventLog.CreateEventSource(source, "Application");
                return true;
            }
            catch (Exception ex)
            {
                TryToLogErrorToFileInTempFolder(
                    "CanWriteToEventLog failed.",
                    ex.Message);
            }
            return false;
        }
    }
}
