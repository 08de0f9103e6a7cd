/*
 * Reads a log written by FileLogPersistor, from a file or from pasted lines, into LoggedItem
 * entries. The constructors take the session start from header lines. ProcessLogStrings then
 * groups the lines into items, and AddLoggedItem picks a parser for each one: readable error
 * blocks, readable delimited lines, or base64 log strings. Refresh rereads the whole file and uses
 * _itemCount, the item total after the last read, to append only new items. Items whose log string
 * fails to parse become error entries instead of stopping the read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

// ReSharper disable once CheckNamespace
namespace IxriRel
{
    public class FileLogReader : LogReader
    {
        private readonly string _filespec;
        /// <summary>
        /// Number of entries in _items after the last read. Refresh skips this many items before it
        /// adds any.
        /// </summary>
        private int _itemCount;
        /// <summary>
        /// Running count of items seen during one Refresh; it is reset to zero at the start of each
        /// Refresh.
        /// </summary>
        private int _itemsAdded;
        public const string PlainTextFlag = "PTF:";

        /// <summary>
        /// Readable error items built from pasted lines report "Pasted-Text" as their Filespec
        /// instead of a path.
        /// </summary>
        public FileLogReader(string[] logStrings)
        {
            _filespec = "Pasted-Text";
            if (logStrings.Length > 0)
            {
                // In a readable log the first line is a PTF: flag and the header text is on the
                // third line; other logs carry it on the first line. If the first line is a PTF:
                // flag but there are fewer than three lines, the first line is used. An empty
                // array leaves _sessionStart at its default.
                _sessionStart = logStrings[0].StartsWith(PlainTextFlag) && logStrings.Length >= 3
                    ? ExtractPlainTextSessionStart(logStrings[2])
                    : ExtractSessionStart(logStrings[0]);
                ProcessLogStrings(logStrings, AddLoggedItem);
            }
            _itemCount = _items.Count;
        }

        /// <summary>
        /// File.ReadAllLines throws if the file is missing or unreadable, and that exception leaves
        /// this constructor.
        /// </summary>
        public FileLogReader(string filespec)
        {
            _filespec = filespec;
            string[] logStrings = GetLogStrings();
            if (logStrings.Length > 0)
            {
                _sessionStart = logStrings[0].StartsWith(PlainTextFlag) && logStrings.Length >= 3
                    ? ExtractPlainTextSessionStart(logStrings[2])
                    : ExtractSessionStart(logStrings[0]);
                ProcessLogStrings(logStrings, AddLoggedItem);
            }
            _itemCount = _items.Count;
        }

        /// <summary>
        /// Refresh assumes the file only grows: it counts every item as the constructor does and
        /// adds only those past the previous count.
        /// </summary>
        public override void Refresh()
        {
            string[] logStrings = GetLogStrings();
            _itemsAdded = 0;
            ProcessLogStrings(logStrings, AddLoggedItemIfNew);
            _itemCount = _items.Count;
        }

        public string Filespec { get { return _filespec; } }

        private void ProcessPlainTextStrings(string[] logStrings, Action<string> method)
        {
            TimeSpan timeOccurred = ParseTimeSpanFromString(logStrings[1]);
            var item = new LoggedItem(_sessionStart, timeOccurred);
            item.Filespec = _filespec;
            if (logStrings.Length >= 4)
                item.Data = logStrings[2] + Environment.NewLine + logStrings[3];
            if (logStrings.Length >= 5)
            {
                var stackInfo = new List<string>();
                for (int i = 4; i < logStrings.Length; i++)
                {
                    stackInfo.Add(logStrings[i]);
                }
                string newlineStackString = string.Join(Environment.NewLine, stackInfo.ToArray());
                item.CallStack = newlineStackString;
            }
            _items.Add(item);
        }

        private TimeSpan ParseTimeSpanFromString(string s)
        {
            // For "|Seconds elapsed since start: 1.234", the last word parses to 1.234 s. A line
            // with one word, or with a non-numeric last word, gives a zero TimeSpan.
            string[] items = s.Split(' ');
            double seconds;
            if (items.Length > 1 && double.TryParse(items[items.Length - 1], out seconds))
                return TimeSpan.FromSeconds(seconds);
            else
                return new TimeSpan();
        }

        /// <summary>
        /// The readable form leaves the text after the level token unencoded; it is encoded here
        /// into the log string form that the log items parse.
        /// </summary>
        private void AddLoggedPlainTextItem(string logString)
        {
            try
            {
                // tokenEnd is one past the first '|', so "N|text" keeps "N|" and encodes "text".
                // With no '|', tokenEnd is 0 and the whole line is encoded.
                var tokenEnd = logString.IndexOf('|') + 1;
                logString = logString.Substring(0, tokenEnd) + Convert.ToBase64String(Encoding.UTF8.GetBytes(logString.Substring(tokenEnd)));
                LogItem logItem = ConversationLogger.CreateLogItemFromLogString(logString);
                var item = new LoggedItem(logItem, _sessionStart);
                _items.Add(item);
            }
            catch (Exception ex)
            {
                _items.Add(GetErrorLoggedItem("Error reading log file: " + ex.Message));
            }
        }

        /// <summary>
        /// START: and END: lines are session markers, not items, so they are skipped. A readable
        /// error runs from its PTF: line up to the line that starts the next item, and is handed on
        /// whole.
        /// </summary>
        private static void ProcessLogStrings(string[] logStrings, Action<string> method)
        {
            var stringsCount = logStrings.Length;
            for (int i = 0; i < stringsCount; i++)
                if (!(logStrings[i].StartsWith("START:") || logStrings[i].StartsWith("END:")))
                {
                    var next = i + 1;
                    if (logStrings[i].StartsWith(PlainTextFlag))
                        while (next < stringsCount && !StartsLogItem(logStrings[next])) next++;
                    method.Invoke(string.Join(Environment.NewLine, logStrings, i, next - i));
                    // The loop's i++ then lands on next, the first line not yet consumed.
                    i = next - 1;
                }
        }

        /// <summary>
        /// A line starts an item if it begins with a flag or a session marker, or with a numeric
        /// level token such as "2|" whose '|' sits at index 1 to 3. Continuation lines written by
        /// LogItemError.ToPlainString begin with "|", so tokenPos is 0 and they stay in the current
        /// block.
        /// </summary>
        private static bool StartsLogItem(string line)
        {
            int level;
            var tokenPos = line.IndexOf('|');
            return line.StartsWith(PlainTextFlag) || line.StartsWith("START:") || line.StartsWith("END:")
                || (tokenPos > 0 && tokenPos < 4 && int.TryParse(line.Substring(0, tokenPos), out level));
        }

        private void AddLoggedItemIfNew(string logString)
        {
            // Every item is counted, old or new, in file order. Example: with 5 items from the
            // last read and 7 in the file now, items 6 and 7 are added, and Refresh then sets
            // _itemCount to 7.
            _itemsAdded++;
            if (_itemsAdded > _itemCount) AddLoggedItem(logString);
        }

        private void AddLoggedItem(string logString)
        {
            // The order of checks matters. A readable error block is tested first, then a readable
            // line, which still holds raw delimiter characters. Only then is the text treated as a
            // base64 log string, whose encoded part cannot contain the delimiter.
            if (logString.StartsWith(PlainTextFlag))
            {
                // ProcessLogStrings joined the block with newlines; it is split back into its
                // lines here.
                ProcessPlainTextStrings(logString.Split(new[] { Environment.NewLine }, StringSplitOptions.None), null);
                return;
            }
            if (logString.Contains(LogItem.Delimiter))
            {
                AddLoggedPlainTextItem(logString);
                return;
            }
            try
            {
                LogItem logItem = ConversationLogger.CreateLogItemFromLogString(logString);
                var item = new LoggedItem(logItem, _sessionStart);
                _items.Add(item);
            }
            catch (Exception ex)
            {
                _items.Add(GetErrorLoggedItem("Error reading log file: " + ex.Message));
            }
        }

        /// <summary>
        /// Stamped with the time of reading, not with a time taken from the log.
        /// </summary>
        private static LoggedItem GetErrorLoggedItem(string message)
        {
            return new LoggedItem(message, DateTime.Now);
        }

        private string[] GetLogStrings()
        {
            return File.ReadAllLines(_filespec);
        }

        /// <summary>
        /// Removes "|Logged at " from the part before the first comma, then reads a date, a time
        /// and an optional meridian from the first words. A header without a comma, or with fewer
        /// than two words, gives the default DateTime.
        /// </summary>
        private static DateTime ExtractPlainTextSessionStart(string logHeader)
        {
            string[] timeAndPcName = logHeader.Split(',');
            if (timeAndPcName.Length > 1)
            {
                string[] words = timeAndPcName[0].Replace("|Logged at ", string.Empty).Split(' ');
                if (words.Length >= 2) //a 24-hour clock writes no meridian
                {
                    string ddmmyyyyDate = words[0];
                    ddmmyyyyDate = ChangeDateFromDMYToLocal(ddmmyyyyDate);

                    string time = words[1];
                    string amImset = words.Length > 2 ? words[2] : string.Empty;
                    DateTime startDate;
                    // The form with the meridian is tried first; if it fails, the same text
                    // without it is tried.
                    if (DateTime.TryParse(ddmmyyyyDate + " " + time + " " + amImset, out startDate))
                        return startDate;
                    if (DateTime.TryParse(ddmmyyyyDate + " " + time, out startDate))
                        return startDate;
                }
            }
            return new DateTime();
        }

        /// <summary>
        /// Takes the last three words before the first comma as a day-first date, a time and a
        /// meridian. Any number of leading words is allowed, as long as there are more than three
        /// words in total.
        /// </summary>
        private static DateTime ExtractSessionStart(string logHeader)
        {
            string[] timeAndPcName = logHeader.Split(',');
            if (timeAndPcName.Length > 1)
            {
                string[] words = timeAndPcName[0].Split(' ');
                if (words.Length > 3)
                {
                    string ddmmyyyyDate = words[words.Length - 3];
                    ddmmyyyyDate = ChangeDateFromDMYToLocal(ddmmyyyyDate);
                    
                    string time = words[words.Length - 2];
                    string amImset = words[words.Length - 1];
                    DateTime startDate;
                    if (DateTime.TryParse(ddmmyyyyDate + " " + time + " " + amImset, out startDate))
                        return startDate;
                    if (DateTime.TryParse(ddmmyyyyDate + " " + time, out startDate))
                        return startDate;
                }
            }
            return new DateTime();
        }

        /// <summary>
        /// Reorders a ten-character day-first date into the current culture's short date, so that
        /// DateTime.TryParse reads it in that culture. Digits are read at 0–1, 3–4 and 6–9, with
        /// any separators between them. Strings of other lengths pass through unchanged. Non-digit
        /// parts make Convert.ToInt32 throw, and an impossible day or month makes the DateTime
        /// constructor throw.
        /// </summary>
        private static string ChangeDateFromDMYToLocal(string ddmmyyyyDate)
        {
            if (ddmmyyyyDate.Length != 10) return ddmmyyyyDate;
            int day = Convert.ToInt32(ddmmyyyyDate.Substring(0, 2));
            int month = Convert.ToInt32(ddmmyyyyDate.Substring(3, 2));
            int year = Convert.ToInt32(ddmmyyyyDate.Substring(6));
            var localDate = new DateTime(year, month, day);
            return localDate.ToShortDateString();
        }
    }
}
