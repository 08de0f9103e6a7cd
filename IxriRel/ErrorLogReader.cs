/*
 * Gathers logged errors for one event source, written at or after a start time, from the Windows
 * Application event log, from ".error" files in the default log folder, or from both, as the
 * source flags choose. The constructor stores the source, name and start, then fills the item list
 * at once. Refresh clears the list and scans again with the same settings.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace IxriRel
{
	public class ErrorLogReader : LogReader
	{
		private LogItemPersistanceSource _source;
		private string _eventLogSourceToLookFor;

        public ErrorLogReader(LogItemPersistanceSource source, string eventLogSource, DateTime start)
        {
			_source = source;
			_startDate = start;
			_eventLogSourceToLookFor = eventLogSource;

			FindLoggedErrors(source);
		}

		/// <summary>
		/// A default DateTime is the earliest possible time, so no error is filtered out by date.
		/// </summary>
		public ErrorLogReader(LogItemPersistanceSource source, string eventLogSource)
			: this(source, eventLogSource, new DateTime())
		{
			
		}

		public override void Refresh()
		{
			_items.Clear();

			FindLoggedErrors(_source);
		}

		private void FindLoggedErrors(LogItemPersistanceSource source)
		{
			if ((source & LogItemPersistanceSource.EventLog) == LogItemPersistanceSource.EventLog)
				FindEventLogErrors();

			if((source & LogItemPersistanceSource.TempFile) == LogItemPersistanceSource.TempFile)
				FindFileLoggedErrors();
		}

		private void FindFileLoggedErrors()
		{
			var dir = new DirectoryInfo(ConversationLogConfig.DefaultLogPath);
			// Matches names like "<source>.<time>.error", the form the logger gives its fallback
			// error files.
			var undumpedErrors = dir.GetFiles(_eventLogSourceToLookFor + ".*.error");
			foreach (var fileInfo in undumpedErrors)
			{
				if (fileInfo.LastWriteTime >= _startDate)
				{
					var time = fileInfo.LastWriteTime;
					var item = new LoggedItem(File.ReadAllText(fileInfo.FullName), time) { Filespec = fileInfo.FullName, Source = LogItemPersistanceSource.TempFile };
					_items.Add(item);
				}
			}
		}

		private void FindEventLogErrors()
		{

			var log = new EventLog
				          {
					          Log = "Application"
				          };

			// Walks from the last entry back and stops at the first one written before the start,
			// which relies on entries being kept in write order.
			for (var i = log.Entries.Count - 1; i >= 0; i--)
			{
				if (log.Entries[i].TimeWritten < _startDate)
					break;

				if (log.Entries[i].Source.Equals(_eventLogSourceToLookFor, StringComparison.InvariantCultureIgnoreCase))
				{
					var time = log.Entries[i].TimeWritten;
					var item = new LoggedItem(log.Entries[i].Message, time) { Source = LogItemPersistanceSource.EventLog };
					_items.Add(item);
				}
			}
		}
	}
}
