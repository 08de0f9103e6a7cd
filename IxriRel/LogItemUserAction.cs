/*
 * User action log entry: an action value and its info text. It can be rebuilt from an encoded log
 * string.
 */
using System;
using System.Collections.Generic;

namespace IxriRel
{
    public class LogItemUserAction : LogItem
    {
        public LogItemUserAction(ConversationLogUserAction userAction, string actionInfo)
        {
            InitializeBaseProperties(ConversationLogLevel.UserAction);
            UserAction = userAction;
            UserActionInfo = actionInfo ?? string.Empty;
        }

        public ConversationLogUserAction UserAction { get; private set; }
        public string UserActionInfo { get; private set; }

        public override string ToString()
        {
            // base.ToString already starts with the level token, and this adds it again, so the
            // text begins with the token twice. A split still gives five parts, with both tokens
            // in the first part.
            string data = base.ToString()
                        + ((int)UserAction) + Delimiter
                        + UserActionInfo + Delimiter;
            return GetLevelToken(Level) + data;
        }

        public static LogItem CreateFromLogString(string rawData)
        {
            try
            {
                if (LevelFromToken(rawData) != ConversationLogLevel.UserAction)
                    return LogItemLoggingError.CreateFromLogString(rawData);

                List<string> parsedItems = ParseLogString(ConversationLogLevel.UserAction, rawData);

                var occurred = new TimeSpan(Convert.ToInt64(10000000 * Convert.ToDouble(parsedItems[1])));

                // The action is written as its integer, and Enum.Parse accepts that number as
                // text.
                var userAction = (ConversationLogUserAction)Enum.Parse(typeof(ConversationLogUserAction), parsedItems[2]);
                
                var actionInfo = parsedItems[3];

                return new LogItemUserAction(userAction, actionInfo) { Occurred = occurred };

            }
            catch (Exception ex)
            {
                PersistLoggingException(ex);
                return LogItemLoggingError.CreateFromLogString(ex.Message + " Data: " + rawData);
            }
        }
    }
}
