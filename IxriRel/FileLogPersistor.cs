/*
 * Appends log items or raw text to one file, opening and closing it on every call. Items are
 * written in readable form by default, because the constructor sets PersistUsingReadableText.
 * Failures go to the base class's error path and come back as false.
 */
using System;
using System.IO;

namespace IxriRel
{
    public class FileLogPersistor : LogPersistor
    {
        public FileLogPersistor(bool isAsynchronous, string logFilespec)
            : base(ConversationLogTarget.File, isAsynchronous)
        {
            Filespec = logFilespec;
            PersistUsingReadableText = true;
        }

        public override bool PersistToLog(LogItem logItem)
        {
            try
            {
                // FileLogReader recognizes the readable form by a "PTF:" flag or by raw delimiter
                // characters. The other form is a level token followed by base64 text.
                if (PersistUsingReadableText) return PersistTextToLog(logItem.ToPlainString());
                return PersistTextToLog(logItem.ToLogString());
            }
            catch (Exception ex)
            {
                var itemData = logItem == null ? string.Empty : logItem.ToString();
                EnsureErrorLogged(ex, itemData);
                return false;
            }
        }

        public override bool WriteToLog(string text)
        {
            return PersistTextToLog(text);
        }

        private bool PersistTextToLog(string text)
        {
            try
            {
                // Append mode creates the file if it is absent. Disposing the writer flushes the
                // text and releases the file before the next call opens it again.
                using (var writer = new StreamWriter(Filespec, true))
                {
                    writer.WriteLine(text);
                }
                return true;
            }
            catch (Exception ex)
            {
                var itemData = text ?? string.Empty;
                EnsureErrorLogged(ex, itemData);
                return false;
            }
        }

        public string Filespec { get; private set; }
    }
}
