/*
 * Persistor for the UnitTesting target. Instead of writing anywhere, it hands each item's text to
 * subscribers of LogItemPersisted, and it reports success only when a subscriber exists.
 */
using System;

namespace IxriRel
{
    public class UnitTestLogPersistor: LogPersistor
    {
        public event EventHandler<PersistLogEventArgs> LogItemPersisted;

        public UnitTestLogPersistor():base(ConversationLogTarget.UnitTesting, true)
        {
        }

        public override bool WriteToLog(string text)
        {
            return WriteTextToLog(text);
        }

        public override bool PersistToLog(LogItem logItem)
        {
            try
            {
                // Always sends the encoded log string; PersistUsingReadableText is not checked.
                return WriteTextToLog(logItem.ToLogString());
            }
            catch (Exception ex)
            {
                // Failures are not passed to EnsureErrorLogged. They are rethrown only when
                // RethrowUnloggableExceptions is set; otherwise the method returns false.
                if (ConversationLogConfig.RethrowUnloggableExceptions)
                    throw new ApplicationException("Unloggable Exception", ex);
            }
            return false;
        }

        private bool WriteTextToLog(string text)
        {
            try
            {
                // With no subscriber, the text is dropped and the method returns false.
                if (LogItemPersisted != null)
                {
                    LogItemPersisted.Invoke(this, new PersistLogEventArgs(text));
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception thrown by a subscriber's handler ends up here.
                if (ConversationLogConfig.RethrowUnloggableExceptions)
                    throw new ApplicationException("Unloggable Exception", ex);
            }
            return false;
        }
    }
}
