using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace IxriRel
{
    /// <summary>
    /// Base for log targets; implementations return false on failure instead of throwing, except
    /// when RethrowUnloggableExceptions is set.
    /// </summary>
    public abstract class LogPersistor
    {
        protected List<LogItem> _logItems;

        /// <summary>
        /// Persists the LogItem. Implementing classes should not allow
        /// exceptions to be returned from this method.
        /// </summary>
        /// <param name="logItem"></param>
        /// <returns></returns>
        public abstract bool PersistToLog(LogItem logItem);

        /// <summary>
        /// Implementing classes should not allow exceptions to be
        /// returned from this method.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public abstract bool WriteToLog(string text);

        protected LogPersistor(ConversationLogTarget targets, bool isAsynchronous)
        {
            LoggingTarget = targets;
            IsAsynchronous = isAsynchronous;
            _logItems = new List<LogItem>();
        }

        /// <summary>
        /// Target Source of Logging.
        /// </summary>
        public ConversationLogTarget LoggingTarget { get; protected set; }

        /// <summary>
        /// Useful for writing records that will be read once and corrupt
        /// data is undesirable.
        /// </summary>
        public bool PersistUsingReadableText { get; set; }

        /// <summary>
        /// Whether the logger is writing asynchronously to the target.
        /// </summary>
        public bool IsAsynchronous { get; protected set; }

        public bool Count { get; protected set; }

        /// <summary>
        /// Whether the logger is currently writing to the target.
        /// </summary>
        public bool IsPersisting { get; protected set; }

        /// <summary>
        /// Logs the item's text through the same EventLog or temp-file fallback used for errors.
        /// </summary>
        public static void EnsureInfoLogged(LogItem item, string additionalData)
        {
            try
            {
                EnsureErrorDataLogged(item.ToString(), additionalData);
            }
            catch (Exception exFail)
            {
                if (ConversationLogConfig.RethrowUnloggableExceptions)
                    throw new ApplicationException("Unloggable Exception", exFail);
            }
        }

        /// <summary>
        /// Writes Exceptions to the EventLog, or if that fails, to a
        /// file in the Temp directory. If RethrowUnloggableExceptions is
        /// true, it will also re-throw Exceptions rather than silently
        /// failing.
        /// </summary>
        public static void EnsureErrorLogged(Exception ex, string additionalData)
        {
            // The outer exception is wrapped, not the logging failure, so the caller sees which
            // error went unlogged.
            try
            {
                var unpacker = new ExceptionUnpacker(ex);
                EnsureErrorDataLogged(unpacker.Message + " | " + unpacker.StackTrace, additionalData);
            }
            catch (Exception)
            {
                if (ConversationLogConfig.RethrowUnloggableExceptions)
                    throw new ApplicationException("Unloggable Exception", ex);
            }
        }

        // Last-ditch logging - save to file in Temp if logging to
        // EventLog and it has failed.
        private static void EnsureErrorDataLogged(string data, string additionalData)
        {
            // The flag stays false when the target is not EventLog or a write threw, letting the
            // finally block fall back to the temp file.
            var errorHasBeenLogged = false;
            try
            {
                if (ConversationLogger.LoggingErrorTarget == ConversationLogTarget.EventLog)
                {
                    EventLogPersistor.WriteToEventLog(data);
                    if (!string.IsNullOrEmpty(additionalData))
                        EventLogPersistor.WriteToEventLog("Additional Data: " + additionalData);
                    errorHasBeenLogged = true;
                }
            }
            catch (Exception exFail)
            {
                if (ConversationLogConfig.RethrowUnloggableExceptions)
                    throw new ApplicationException("Unloggable Exception", exFail);
            }
            finally
            {
                if (!errorHasBeenLogged)
                {
                    // The temp-file fallback applies only to EventLog and UnitTesting targets;
                    // other targets drop the data silently.
                    if (ConversationLogger.LoggingErrorTarget == ConversationLogTarget.EventLog 
                        || ConversationLogger.LoggingErrorTarget == ConversationLogTarget.UnitTesting)
                        TryToLogErrorToFileInTempFolder(data, additionalData);
                }
            }
        }

        protected static void TryToLogErrorToFileInTempFolder(string data, string additionalData)
        {
            try
            {
                // The 1 ms pause keeps the timestamp in the file name from repeating on
                // back-to-back calls, provided the canonical time string has millisecond
                // resolution.
                Thread.Sleep(1);    // unique filespec
                var timeStarted = DateTime.Now;
                string filename = ConversationLogger.EventSourceName + ConversationLogger.GetCanonicalTimeString(timeStarted) + ".error";

                // The file is overwritten (append false) and written in the system ANSI code page.
                using (var writer = new StreamWriter(Path.Combine(ConversationLogConfig.DefaultLogPath, filename), false, Encoding.Default))
                {
                    writer.WriteLine(data);
                    if (!string.IsNullOrEmpty(additionalData))
                        writer.WriteLine("Additional Data: " + additionalData);
                }

            }
            catch (Exception exFail)
            {
                if(ConversationLogConfig.RethrowUnloggableExceptions)
                    throw new ApplicationException("Unloggable Exception", exFail);
            }
        }
    }

    // Use a class rather than plain string because there might
    // eventually be more info.
    public class PersistLogEventArgs: EventArgs
    {
        public PersistLogEventArgs(string logString)
        {
            LogString = logString;
        }

        public string LogString { get; private set; }
    }
}
