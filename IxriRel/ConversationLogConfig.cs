using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using NativeMethods;

namespace IxriRel
{
	/// <summary>
	/// Settings for one logger session. Clone is shallow (MemberwiseClone), so a clone shares the
	/// LogPersistors list with the original, and a persistor removed through one is gone for both.
	/// </summary>
	public class ConversationLogConfig : ICloneable
	{
		private const string _logFolderName = @"Logs";

		private const int CSIDL_COMMON_DOCUMENTS = 0x002E;

		public static bool RethrowUnloggableExceptions { get; set; }

		/// <summary>
		/// Reading this creates the folder if it is missing, so every read touches the file system.
		/// </summary>
		internal static string DefaultCompanySharedDataPath
		{
			get
			{
				var path = System.IO.Path.Combine(GetCommonDocumentsFolderPath(), ConversationLogger.CompanyName);
				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);

				return path;
			}
		}

		/// <summary>
		/// Also creates the folder on read. The runtime settings file, the watcher and the .error
		/// files all live here.
		/// </summary>
		public static string DefaultLogPath
		{
			get
			{
				//http://msdn.microsoft.com/en-us/library/system.environment.specialfolder.aspx

				// i.e. C:\Users\Public\Documents\<company>\Logs

				var path = System.IO.Path.Combine(DefaultCompanySharedDataPath, _logFolderName);

				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);

				return path;
			}
		}

		[DllImport("shell32.dll")]
		private static extern bool SHGetSpecialFolderPath(
			IntPtr hwndOwner,
			[Out]StringBuilder lpszPath,
			int nFolder,
			bool fCreate);

		/// <summary>
		/// Chooses the shell lookup by OS major version. Version 5 uses the legacy CSIDL call, and
		/// every other version uses the known-folder lookup. If the legacy call returns false or
		/// any lookup throws, the path falls back to %PUBLIC%\Documents.
		/// </summary>
		private static string GetPublicDocumentsFolderPath()
		{
			var os = Environment.OSVersion;

			/* WinXP    = 5.1
			 * Win2k3   = 5.2
			 * Vista    = 6.0
			 * Win2k8   = 6.0
			 * Win7     = 6.1
			 * Win2k8R2 = 6.1
			 */
			var major = os.Version.Major;

			try
			{
				// CSIDL_COMMON_DOCUMENTS
				//      Version 5.0. The file system directory that contains documents that are common to all 
				//      users. A typical path is C:\Documents and Settings\All Users\Documents. Valid Win32 
				//      file system paths only.

				// Per http://msdn.microsoft.com/en-us/library/bb782810%28v=VS.85%29.aspx:
				//
				// CSIDL_COMMON_DOCUMENTS
				// Public documents
				// Available prior to Windows Vista, but deprecated. For Windows Vista or later, use 
				// FOLDERID_PublicDocuments.


				if (major == 5)     // OS is XP or Server 2003
				{
					// 260 characters is MAX_PATH, the buffer size the legacy call writes into.
					var sb = new StringBuilder(260);
					if (SHGetSpecialFolderPath(IntPtr.Zero, sb, CSIDL_COMMON_DOCUMENTS, false))
						return sb.ToString();
				}
				else
				{
					// Vista or later

					// http://msdn.microsoft.com/en-us/library/bb782810%28v=VS.85%29.aspx:
					//
					// FOLDERID_PublicDocuments
					// Public documents
					// See PublicDocumentsLibrary. This value is equivalent to CSIDL_COMMON_DOCUMENTS.
					//
					// Note: to get short paths, you can use the .GetPath extension provided by this project:
					// http://www.codeplex.com/windowsapicodepack

					var path = KnownFolders.GetPath(KnownFolder.PublicDocuments);

					return path;
				}
			}
			catch (Exception)
			{
			}

			// %PUBLIC%\Documents folder is dependent on the OS language on Vista and also on version 
			// of the OS. 
			return Path.Combine(Environment.ExpandEnvironmentVariables(@"%PUBLIC%"), "Documents");
		}


		private static string GetCommonDocumentsFolderPath()
		{
			/* WinXP    = 5.1
			 * Win2k3   = 5.2
			 * Vista    = 6.0
			 * Win2k8   = 6.0
			 * Win7     = 6.1
			 * Win2k8R2 = 6.1
			 */

			// %PUBLIC%\Documents = c:\Users\Public\Documents         on Windows 7. Guaranteed to exist for
			//                                                        all users on Win7/Win2k8R2/Vista or later.

			// %PUBLIC%\Documents = c:\Documents and Settings\Public\Documents    on XP
			//                                                                    Not guaranteed to exist, so need 
			//                                                                    to check.

			return GetPublicDocumentsFolderPath();
		}
		
		/// <summary>
		/// The file watched by the logger. Creating or deleting it restarts logging.
		/// </summary>
		public static string GetDefaultRuntimeConfigPath()
        {
            return Path.Combine(DefaultLogPath,
                                ConversationLoggerRuntimeConfig.ConfigFilename);
        }

        /// <summary>
        /// The defaults log errors only. The error target is the event log and the main target is a
        /// file. Auto-flush runs after every item, because the threshold is 1.
        /// </summary>
        public ConversationLogConfig()
        {
            LoggingLevel = ConversationLogLevel.Errors;
            LoggingErrorTarget = ConversationLogTarget.EventLog;
            Target = ConversationLogTarget.File;
            LogFolderPath = string.Empty;
            WebServiceUrl = string.Empty;
            LogStyle = ConversationLogStyle.AutoFlush;
            LogSizeToTriggerFlush = 1;
            MaxEventLogItemsPerSession = 15;

            DebugCallStackDepth = 20;

            MachineName = Environment.MachineName;
            LoggedOnUserName = Environment.UserName;
            MembershipName = string.Empty;

            PlatformID = Environment.OSVersion.Platform.ToString();
            ServicePack = Environment.OSVersion.ServicePack;
            OSVersion = Environment.OSVersion.VersionString;

            PersistLoggedErrorsTwice = false;

            // GetEntryAssembly is null when no managed entry point exists, as under some hosts.
            // This assembly is used instead.
            var runningAssembly = Assembly.GetEntryAssembly();
            if (runningAssembly == null)
                runningAssembly = Assembly.GetExecutingAssembly();

            var anyName = runningAssembly.GetName();

            ApplicationName = anyName.Name;
            ApplicationPath = runningAssembly.Location;
            var appVersion = anyName.Version;
            ApplicationVersion = appVersion.ToString();

            LogBaseFilename = ConversationLogger.EventSourceName;

			LogPersistors = new List<LogPersistor>();
        }

        public int DebugCallStackDepth { get; set; }

        public ConversationLogLevel LoggingLevel { get; set; }
        public ConversationLogTarget Target { get; set; }
        public ConversationLogTarget LoggingErrorTarget { get; set; }

        public string LogFolderPath { get; set; }
        public string LogBaseFilename { get; set; }  // everything up to the delimiter (.) - see LogPersistor.DELIMITER

        public string WebServiceUrl { get; set; }
        public ConversationLogStyle LogStyle { get; set; }
        public int LogSizeToTriggerFlush { get; set; }

        public int MaxEventLogItemsPerSession { get; set; }

        /// <summary>
        /// Can be set in the constructor and then is read-only
        /// </summary>
        public string MachineName { get; private set; }

        /// <summary>
        /// Read only in constructor
        /// </summary>
        public string LoggedOnUserName { get; private set; }

        /// <summary>
        /// Non membership provider version: Issuers or Responders depending on who is logging
        /// </summary>
        public string MembershipName { get; set; }

        /// <summary>
        /// Set in the constructor based on the assembly in which ConversationLogger resides.
        /// Since ConversationLogger is compiled inside each of our individual applications, then the assembly
        /// name is the name of the application.
        /// </summary>
        public string ApplicationName { get; set; }

        public string UserDataPath { get; set; }

        /// <summary>
        /// Can be set in the constructor and then is read-only
        /// </summary>
        public string ApplicationPath { get; private set; }

        /// <summary>
        /// Can be set in the constructor and then is read-only
        /// </summary>
        public string ApplicationVersion { get; private set; }

        /// <summary>
        /// Can be set in the constructor and then is read-only
        /// </summary>
        public string PlatformID { get; private set; }

        /// <summary>
        /// Can be set in the constructor ...
        /// </summary>
        public string ServicePack { get; private set; }

        /// <summary>
        /// ... and then is read-only
        /// </summary>
        public string OSVersion { get; private set; }

        public List<LogPersistor> LogPersistors {get; private set; }

        public bool PersistLoggedErrorsTwice { get; set; }

        /// <summary>
        /// Builds one persistor per target flag, appending to LogPersistors. Any exception is
        /// written to the event log and ends the loop, including the one thrown for an unlisted
        /// target. Persistors added before that point stay in place.
        /// </summary>
        public void CreateLogPersistors()
        {
            try
            {
                var vals = ExtractAllTargets(Target);
                foreach (var target in vals)
                {
                    switch (target)
                    {
                        // Only the File case creates the folder. ClientDebug writes into
                        // LogFolderPath without creating it.
                        case ConversationLogTarget.File:
                            if (!Directory.Exists(LogFolderPath))
                                Directory.CreateDirectory(LogFolderPath);

                            var persistor = new FileLogPersistor(false, GetNewLogFilespec());
                            LogPersistors.Add(persistor);
                            break;

                        case ConversationLogTarget.ClientDebug:
                            persistor = new FileLogPersistor(false, GetNewLogFilespec());
                            LogPersistors.Add(persistor); // meant for verbose debugging
                            break;

                        // None returns from the method, so targets that come after it in the list
                        // get no persistor.
                        case ConversationLogTarget.None:
                            return;

                        case ConversationLogTarget.UnitTesting:
                            var log = new UnitTestLogPersistor();
                            LogPersistors.Add(log);
                            break;

                        // No persistor is created for these two targets here.
                        case ConversationLogTarget.WebService:
                        case ConversationLogTarget.EventLog:
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogPersistor.WriteToEventLog("Unable to call CreateLogPersistors: " + ex.Message);
            }
        }

        public string GetSessionString(DateTime sessionStart)
        {
            // "hh" with "tt" gives a 12-hour clock, so 14:05:09 logs as "02:05:09 PM".
            var start = sessionStart.ToString("dd/MM/yyyy hh:mm:ss tt");

			return string.Format("Logged at {0}, App={1}, Version={2}, Machine={3}, User={4}, Member={5}, Level={6}",
                start, ApplicationName ?? string.Empty, ApplicationVersion ?? string.Empty,
                MachineName ?? string.Empty, LoggedOnUserName ?? string.Empty, MembershipName ?? string.Empty,
                LoggingLevel);
        }

        public string GetEnvironmentString(DateTime sessionStart)
        {
			return string.Format("Targets={0}, LogFolder={1}, LogStyle={2}, UserDataPath={3}, AppPath={4}, OS={5}",
				 Target, LogFolderPath ?? string.Empty,
				 LogStyle, UserDataPath ?? string.Empty,
				 ApplicationPath ?? string.Empty, OSVersion ?? string.Empty);
        }

        public object Clone()
        {
            // Shallow copy. Strings and enums are independent, but LogPersistors is the same list.
            return MemberwiseClone();
        }

        /// <summary>
        /// Returns each enum member whose bits are all set in target. A combined value yields every
        /// member it covers. The HashSet drops repeats, and the list follows the HashSet's order.
        /// </summary>
        private static List<ConversationLogTarget> ExtractAllTargets(ConversationLogTarget target)
        {
            HashSet<ConversationLogTarget> hash = new HashSet<ConversationLogTarget>(); 
            foreach (var val in Enum.GetValues(typeof (ConversationLogTarget)))
            {
                // Flag test. A member counts only when all of its bits are present in target.
                if ((target & (ConversationLogTarget) val) == (ConversationLogTarget) val)
                {
                    if(!hash.Contains((ConversationLogTarget)val))
                        hash.Add((ConversationLogTarget)val);
                }
            }

            return new List<ConversationLogTarget>(hash);
        }

        /// <summary>
        /// Sleeps 1 ms before reading the clock so two calls in a row get different millisecond
        /// stamps in the name. The result is the folder, then EventSourceName, then the canonical
        /// time string, then ".txt". It uses EventSourceName, not LogBaseFilename.
        /// </summary>
        private string GetNewLogFilespec()
        {
            // changed filespec to prevent collisions during concurrent testing :( 
            // also needs millisecond accuracy ...
            Thread.Sleep(1);
            var dt = DateTime.Now;
            var base_ = ConversationLogger.EventSourceName;
            var file = Path.Combine(LogFolderPath, 
                                    base_ + ConversationLogger.GetCanonicalTimeString(dt) + ".txt");
            return file;
        }

    }
}
