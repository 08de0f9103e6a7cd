/*
 * Holds the logger's runtime settings and stores them as XML in a fixed-name file inside a given
 * folder. Open reads that file if it is there; otherwise it builds a default instance, writes it
 * with Save and returns it. ConfigFileIsValid treats a file as valid only if Open can read it
 * without throwing. Save writes instruction comments ahead of the serialized object, and the
 * defaults leave the logger disabled.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IxriRel
{
    /// <summary>
    /// XmlSerializer needs the public parameterless constructor and round-trips the public
    /// read-write properties below.
    /// </summary>
    [Serializable()]
    public class ConversationLoggerRuntimeConfig
    {
        const string _configRuntimeFilename = "ConversationLogger.config";
        //--------------------------------------------------

        public ConversationLoggerRuntimeConfig()
        {
            DebugCallStackDepth = 20;
            LoggingTarget = ConversationLogTarget.File;
            // Debug (28) contains the UserAction (8) and Errors (4) bits, so the default level
            // covers all three.
            LoggingLevel = ConversationLogLevel.Debug;
            IsEnabled = false; // default all loggers to be OFF
        }

        public bool IsEnabled { get; set; }

        public ConversationLogLevel LoggingLevel { get; set; }

        public ConversationLogTarget LoggingTarget { get; set; }

        public string LogFolderPath { get; set; }

        public string LogBaseFileName { get; set; }

        public int DebugCallStackDepth { get; set; }

        //--------------------------------------------------

        public void Save(string filespec)
        {
            XmlSerializer serializer =
                    new XmlSerializer(typeof(ConversationLoggerRuntimeConfig));

            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true,
                IndentChars = "\t",
                Encoding = System.Text.Encoding.Default,
                NewLineHandling = NewLineHandling.Entitize,
                OmitXmlDeclaration = true
            };

            // append: false truncates any existing file, so each Save replaces the whole config.
            using (StreamWriter sw = new StreamWriter(filespec,append: false))
            {
                using (XmlWriter writer = XmlWriter.Create(sw, settings))
                {
                    // The instruction comments and the object both go through the XmlWriter, so the
                    // comments come first in the file.
                    writer.WriteComment("");
                    writer.WriteComment("");
                    writer.WriteComment("INSTRUCTIONS");
                    writer.WriteComment("LoggingLevel: enter one of: Debug, UserAction, Errors, None");
                    writer.WriteComment("LoggingTarget: enter one of: File, WebService, EventLog, ClientDebug, UnitTesting");
                    writer.WriteComment("IsEnabled: True to enable this config; False to have it ignored.");
                    
                    // The root element is written after the comments, so a reader that
                    // deserializes skips them.
                    serializer.Serialize(writer, this);
                }
            }
        }

        //--------------------------------------------------

        public static string ConfigFilename => _configRuntimeFilename;

        public static bool ConfigFileExists(string folderPath)
        {
            return File.Exists(GetConfigFilespec(folderPath));
        }

        public static bool ConfigFileIsValid(string folderPath)
        {
            // A missing file returns false before Open is called, so this check never creates a
            // default file.
            if (ConfigFileExists(folderPath) == false)
                return false;
            try
            {
                // The result is discarded; only whether deserialization throws matters.
                var obj = Open(folderPath);
                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged and reported as false rather than rethrown.
                ConversationLogger.LogError(ex);
            }
            return false;
        }

        /// <summary>
        /// Attempts to open the logging config file located in the specified folder.  If the
        /// file does not exist a default instance of LoggingRuntimeConfig is created, saved and returned.
        /// </summary>
        public static ConversationLoggerRuntimeConfig Open(string folderPath)
        {
            string filespec = null;
            try
            {
                filespec = GetConfigFilespec(folderPath);
                // When the file exists it is only read, so existing settings are never overwritten
                // here.
                if (File.Exists(filespec))
                {
                    using (var strm = new FileStream(filespec, FileMode.Open, FileAccess.Read))
                    {
                        var ser = new XmlSerializer(typeof(ConversationLoggerRuntimeConfig));
                        var result = (ConversationLoggerRuntimeConfig)ser.Deserialize(strm);
                        return result;
                    }
                }
                else
                {
                    // create default if it doesn't exist
                    var proto = new ConversationLoggerRuntimeConfig();
                    // The default is written to disk so later calls read the same file.
                    proto.Save(filespec);
                    return proto;
                }

            }
            catch (Exception ex)
            {
                // filespec is still null if GetConfigFilespec itself threw, for example when
                // Path.Combine gets a null folder, so the message falls back to the folder path.
                string s = filespec ?? folderPath;
                // Failures from both reading and the default Save are wrapped, keeping the
                // original exception as the inner exception.
                throw new ApplicationException("Attempt to deserialize Logger Config file (" + s + ") failed.",ex);
            }
        }

        //--------------------------------------------------

        private static string GetConfigFilespec(string folderPath)
        {
            // A folder "logs" yields "logs", the platform separator, then
            // ConversationLogger.config.
            return Path.Combine(folderPath, _configRuntimeFilename);
        }

    }
}
