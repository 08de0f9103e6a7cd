using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace IxriRel
{
	/// <summary>
	/// A static facade over one private Instance. Static calls do nothing, or fall back to the
	/// event log, when no instance exists.
	/// </summary>
	public class ConversationLogger
	{		
		#region Logger Restart events and properties
		public static event EventHandler<LoggerStateChangedEventArgs> LoggerStateChanged;

		public static LoggerState State { get { return _loggerState; } }

		public void RestartLogger()
		{
			_persistedConfigForRestaring = Config;
			// Restarts from the settings the program gave, so that the runtime file, and only the
			// file as it is now, changes them.
			InitializeLogging(_givenConfig);
		}
		#endregion

		#region Static Initializers
		/// <summary>
		/// An existing instance first logs the change and ends its session, which disposes its file
		/// watcher, before it is replaced. Failures reach only the event log, and Instance may then
		/// be null.
		/// </summary>
		public static void InitializeLogging(ConversationLogConfig config)
		{
			_loggerState = LoggerState.Starting;
			try
			{
				if (Instance != null)
				{
					_loggerState = LoggerState.Restarting;
					LogPersistor.EnsureInfoLogged(new LogItemUserAction(ConversationLogUserAction.ChangedLoggerConfiguration,
											 "User changed logger configuration at runtime."), null);
					EndSession();
				}

				Instance = new ConversationLogger(config);
			}
			catch(Exception ex)
			{
				EventLogPersistor.WriteToEventLog("Unable to create ConversationLogger instance: " + ex.Message);
			}
		}
		#endregion

		#region Constructor
		private ConversationLogger(ConversationLogConfig config)
		{
			string configMsg;
			// When the runtime settings file exists and is valid, it overwrites fields of a copy of
			// config; config itself is kept for restarts.
			_config = ModifyConfigurationFromConfigFile((ConversationLogConfig) config.Clone(), out configMsg);
			_givenConfig = config;

			_logSessionStart = DateTime.Now;
			_log = new List<LogItem>();
			_failedLogPersistors = new List<LogPersistor>();

			// Don't write if they don't to see any logs
			if(_config != null && _config.LoggingLevel != ConversationLogLevel.Errors && 
			                      _config.LoggingLevel != ConversationLogLevel.None)
				LogSessionStart();

			// The watcher is built with events off, and they are switched on only once the rest of
			// the state is ready.
			InitRuntimeConfigFileWatcher();

			_fileSystemWatcher.EnableRaisingEvents = true;

			if (LoggerStateChanged != null)
			{
				var args = new LoggerStateChangedEventArgs(_loggerState, LoggerState.Running)
				{
					Message = configMsg
				};

				if (_loggerState == LoggerState.Restarting)
					_persistedConfigForRestaring = _config; // used for restarting


				LoggerStateChanged.Invoke(this, args);
			}

		    // State becomes Running only after the handlers run. During the event, State still
		    // holds Starting or Restarting.
		    _loggerState = LoggerState.Running;
		}
		#endregion

		#region Instance State properties
		private static ConversationLogger Instance { get; set; }

		public static DateTime SessionStart { get { return _logSessionStart; } }

		public static void SetMemberName(string memberName)
		{
			if (Instance != null)
				Instance.SetMembershipName(memberName);
		}

		public void SetMembershipName(string memberName)
		{
			if (_config != null)
				_config.MembershipName = memberName;
		}

		public static ConversationLogConfig Config
		{
			get
			{
				// Returns a shallow clone, so field changes on it do not reach the logger. The
				// LogPersistors list is still shared.
				if (Instance != null)
					return (ConversationLogConfig) Instance._config.Clone();

				if (_persistedConfigForRestaring != null)
					return (ConversationLogConfig) _persistedConfigForRestaring.Clone();

				return null;
			}
		}
		
		#endregion
		
		#region Public static API

		/// <summary>
		/// Runtime configuration finalizer.
		/// Finalizes the logger and destroys it.
		/// </summary>
		public static void EndSession()
		{
			if (Instance != null)
			{
				Instance.DestroyRuntimeConfigFileWatcher();

				// Don't write if they don't to see any logs
				if(Instance._config != null && Instance._config.LoggingLevel != ConversationLogLevel.Errors && 
                                               Instance._config.LoggingLevel != ConversationLogLevel.None)
					Instance.LogSessionEnd();

				Instance = null;
			}
		}

		/// <summary>
		/// Applies a Conversation.Logger Running Configuration file for basic overrides of
		/// logging preferences.
		/// 
		/// If an app defines a Conversation.Logging.RunningConfig file in the default log folder, then
		/// the Conversation.Logging.RunningConfig file overrides the code configurations
		/// </summary>
		private static ConversationLogConfig ModifyConfigurationFromConfigFile(ConversationLogConfig config, out string configMsg)
		{
			configMsg = string.Empty;

			if (ConversationLoggerRuntimeConfig.ConfigFileExists(ConversationLogConfig.DefaultLogPath))
			{
				if (ConversationLoggerRuntimeConfig.ConfigFileIsValid(ConversationLogConfig.DefaultLogPath))
				{
					var rtConfig = ConversationLoggerRuntimeConfig.Open(ConversationLogConfig.DefaultLogPath);

					if (!rtConfig.IsEnabled)
					{
						configMsg = "There was a Runtime Config file, but it was ignored because IsEnabled was set to False.";
					}
					else if (rtConfig.LoggingLevel != ConversationLogLevel.None &&
						    rtConfig.LoggingTarget != ConversationLogTarget.None)
					{
						config.LogBaseFilename = rtConfig.LogBaseFileName;
						config.LogFolderPath = rtConfig.LogFolderPath;
						config.LoggingLevel = rtConfig.LoggingLevel;
						config.Target = rtConfig.LoggingTarget;
						config.DebugCallStackDepth = rtConfig.DebugCallStackDepth;

						configMsg = "The logger was partially configured from a runtime configuration file.";
					}
					else
					{
						configMsg = "There was a Runtime Config file, but it was ignored because either the Level or Target were set to None.";
					}

				}
				else
				{
					configMsg = "There was an error reading the logger configuration file; please check the system Application Event log for details.";
				}
			}

			return config;
		}

		/// <summary>
		/// Sets up a runtime configuration file on the client PC. Creates the file for turning on Debug Logging
		/// or deletes it to turn off Debug Logging.
		/// 
		/// Yes = The file is created
		/// No = The file is deleted
		/// </summary>
		public static bool SetConversationLoggingOverride(bool value)
		{
			if (value)
			{
				var rtConfig = new ConversationLoggerRuntimeConfig
				               	{
				               		IsEnabled = true,
				               		LoggingLevel = ConversationLogLevel.Debug,
				               		LogBaseFileName = Config.LogBaseFilename,
				               		LogFolderPath = Config.LogFolderPath,
				               		LoggingTarget = ConversationLogTarget.ClientDebug,
									DebugCallStackDepth = Config.DebugCallStackDepth
				               	};

				rtConfig.Save(ConversationLogConfig.GetDefaultRuntimeConfigPath());
			}
			else
			{
				RemoveFile(ConversationLogConfig.GetDefaultRuntimeConfigPath());
			}

			// Waits a fixed 2 s for the watcher to restart the logger. The result reports only
			// whether the file now exists.
			Thread.Sleep(2000);	// wait so the file watcher can kick in and restart the logger.
			return ExistsRuntimeConfig();
		}

		public static bool ExistsRuntimeConfig()
		{
			return ConversationLoggerRuntimeConfig.ConfigFileExists(ConversationLogConfig.DefaultLogPath);
		}

		private static void LogLoggingError(string error, string additionalData)
		{
			LogPersistor.EnsureInfoLogged(new LogItemLoggingError(error + " | " + additionalData), null);
		}

		public static void LogError(Exception ex)
		{
			try
			{
				if (Instance != null)
				{
					Instance.LogErrorItem(ex);
				}
				else
				{
					// With no instance, the error is still recorded as a logging error so that it
					// is not lost.
					LogItemError item = new LogItemError(ex, string.Empty);
					LogLoggingError(item.ErrorString, item.ErrorCallStack);
				}
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call LogError: " + e.Message);
			}
		}

		public static void LogError(string error, string stackTrace)
		{
			try
			{
				if (Instance != null)
					Instance.LogErrorItem(error, stackTrace);
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call LogError: " + e.Message);
			}
		}

		public static void LogUserAction(ConversationLogUserAction action, string data)
		{
			try
			{
				if (Instance != null)
					Instance.LogUserActionItem(action, data);
			}

			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call LogUserAction: " + e.Message);
			}
		}

		// There are four overloads for LogDebugInfo. The first overload doesn't take any arguments and will just log 
		// the method name. The second overload takes an array of arguments - it's assumed you are logging the variable
		// values for the current method. The last two overloads allow you explicit control over the log item - the format is
		// [methodName] followed by your message and optional arguments
		public static void LogDebugInfo()
		{
			try
			{
				if (Instance != null)
					Instance.LogDebugInfoItem(true, null, null);
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call LogDebugInfoItem: " + e.Message);
			}
		}

		public static void LogDebugInfo(params object[] args)
		{
			try
			{
				if (Instance != null)
					Instance.LogDebugInfoItem(true, null, args);
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call LogDebugInfoItem: " + e.Message);
			}
		}

		public static void LogDebugInfo(bool logCallStack, string message)
		{
			try
			{
				if (Instance != null)
					Instance.LogDebugInfoItem(logCallStack, message, null);
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call LogDebugInfoItem: " + e.Message);
			}
		}

		public static void LogDebugInfo(bool logCallStack, string message, params object[] args)
		{
			try
			{
				if (Instance != null)
					Instance.LogDebugInfoItem(logCallStack, message, args);
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call LogDebugInfoItem: " + e.Message);
			}
		}

		public static void Flush()
		{
			try
			{
				if (Instance != null)
					Instance.FlushLogMaunally();
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call Flush: " + e.Message);
			}
		}

		public static void Clear()
		{
			try
			{
				if (Instance != null)
					Instance.ClearLog();
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call Clear: " + e.Message);
			}
		}

		public static int Count
		{
			get
			{
				var instance = Instance;
				return instance != null ? instance.LogCount : 0;
			}
		}

		#region Utilities
		public static string EventSourceName
		{
			get
			{
				try
				{
					if (_eventSourceName == null)
					{
						var runningAssembly = Assembly.GetEntryAssembly();

						if (runningAssembly == null)
							runningAssembly = Assembly.GetExecutingAssembly();

						var anyName = runningAssembly.GetName();

						_eventSourceName = CompanyName + "." + anyName.Name;
					}
				}
				catch (Exception e)
				{
					EventLogPersistor.WriteToEventLog("Unable to call EventSourceName property: " + e.Message);
				}
				return _eventSourceName;
			}
		}

		// internal - used to construct log file names with createion date embedded
		internal static string GetCanonicalTimeString(DateTime d)
		{
			// Pads to two digits, with three for milliseconds. 09:05:03.042 on day 7 of month 4
			// gives ".<year>-04-07-09-05-03-042", the part ErrorLogReader matches with "*".
			return string.Format(".{0}-{1:0#}-{2:0#}-{3:0#}-{4:0#}-{5:0#}-{6:0##}", d.Year, d.Month,
					d.Day, d.Hour, d.Minute, d.Second, d.Millisecond);
		}

		#endregion Utilities

		/// <summary>
		/// In XP this is EventLog or UnitTesting
		/// In Vista + it will always be EventLog
		/// </summary>
		public static ConversationLogTarget LoggingErrorTarget
		{
			get
			{
				if (Instance != null)
				{
					var target = Config.LoggingErrorTarget;

					switch (target)
					{
						case ConversationLogTarget.File:
						case ConversationLogTarget.WebService:
						case ConversationLogTarget.EventLog:
						case ConversationLogTarget.UnitTesting:
							return target;
					}
				}

				// Any other value, including combined flags or ClientDebug, maps to EventLog.
				return ConversationLogTarget.EventLog; // just in case app doesn't start w/an instance
			}
		}

		public static LogItem CreateLogItemFromLogString(string data)
		{
			try
			{
				var level = LogItem.LevelFromToken(data);
				switch (level)
				{
					case ConversationLogLevel.Errors:
						return LogItemError.CreateFromLogString(data);

					case ConversationLogLevel.UserAction:
						return LogItemUserAction.CreateFromLogString(data);

					case ConversationLogLevel.Debug:
						return LogItemDebug.CreateFromLogString(data);

					default:
						return LogItemLoggingError.CreateFromLogString(data);
				}
			}
			catch (Exception e)
			{
				EventLogPersistor.WriteToEventLog("Unable to call CreateLogItemFromLogString: " + e.Message);
			}
			return null;
		}

		public ConversationLogLevel LoggingLevel
		{
			get
			{
				return _config == null ? ConversationLogLevel.None : _config.LoggingLevel;
			} 
		}
		#endregion
		
		#region Web (for the purpose of web server logging)
		public static string AssemblyDirectory
		{
			get
			{
				try
				{
					var codeBase = Assembly.GetExecutingAssembly().CodeBase;
					var uriBuilder = new UriBuilder(codeBase);
					return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
				}
				catch(Exception e)
				{
					EventLogPersistor.WriteToEventLog("Unable to call AssemblyDirectory property: " + e.Message);
				}
				return null;
			}
		}
		#endregion

		#region Non-static utilities
		private void LogErrorItem(Exception ex)
		{
			if (!IsLoggable(ConversationLogLevel.Errors))
				return;

			var env = _config.GetSessionString(SessionStart);

			var error = new LogItemError(ex, env);
			_log.Add(error);
			FlushLog();

			EnsureErrorLogged(error);
		}

		private void LogErrorItem(string error, string stackTrace)
		{
			if (!IsLoggable(ConversationLogLevel.Errors))
				return;

			var env = _config.GetSessionString(SessionStart);

			var errorX = new LogItemError(error, stackTrace, env);
			_log.Add(errorX);
			FlushLog();

			EnsureErrorLogged(errorX);
		}

		private void LogUserActionItem(ConversationLogUserAction action, string data)
		{
			if (!IsLoggable(ConversationLogLevel.UserAction))
				return;

			var useraction = new LogItemUserAction(action, data);

			_log.Add(useraction);
			FlushLog();
		}

		private void LogDebugInfoItem(bool showCallStack, string message, params object[] args)
		{
			if (!IsLoggable(ConversationLogLevel.Debug))
				return;
			// Config clones the settings on each call, so only the depth is read from the copy.
			var callstack = showCallStack ? GetStackTrace(Config.DebugCallStackDepth) : string.Empty;
			// LogTrace names the method that called the public LogDebugInfo overload, not this
			// method.
			string method;

			// if the last arg is null, then user meant the extra information in the msg arg
			string debug = LogTrace(out method, args);

			var debuginfo = new LogItemDebug(message, method, debug, callstack);

			_log.Add(debuginfo);
			FlushLog();
		}

		private void FlushLogMaunally()
		{
			if (_config.LogStyle == ConversationLogStyle.ManualFlush)
				PersistLogItems();
		}

		private void FlushLog()
		{
			// With the default threshold of 1, every item is persisted as soon as it is added.
			if (_config.LogStyle == ConversationLogStyle.AutoFlush && _log.Count >= _config.LogSizeToTriggerFlush)
				PersistLogItems();
		}

		private void ClearLog()
		{
			_log.Clear();
		}

		private int LogCount { get; set; }

		public static string GetStackTrace()
		{
			return GetStackTrace(30);
		}

		/// <summary>
		/// Frames 0 and 1 are skipped, because they are this method and its caller. The loop stops
		/// after index maxDepth + 1, so a depth of 20 lists up to 20 names.
		/// </summary>
		private static string GetStackTrace(int maxDepth)
		{
			var elements = new StackTrace().GetFrames();

			if (elements == null)
				return string.Empty;

			var stackString = string.Empty;

			var len = elements.Length;
			for (var i = 0; i < len; i++)
			{
				if (i >= 2) // skip nesting of this method
					stackString += "<-" + elements[i].GetMethod().Name;

				if (i > maxDepth)
					break;
			}

			return stackString;
		}

		private bool IsLoggable(ConversationLogLevel level)
		{
			// Levels are flags. An item is written only if all of its level bits are set in the
			// configured level.
			return (_config.LoggingLevel & level) == level;
		}

		/// <summary>
		/// StackTrace(2) skips this method and LogDebugInfoItem, and frame 1 of what remains is the
		/// caller of the public overload. Zero or one arg returns an empty string. Out parameters
		/// have no matching arg, so index advances only for the others. Fewer args than parameters
		/// throws, and the public wrapper catches that.
		/// </summary>
		private static string LogTrace(out string methodName, params object[] args)
		{
			var trace = new StackTrace(2, true).GetFrame(1);
			var method = trace.GetMethod();
			methodName = trace.GetMethod().Name;

			var argsStr = string.Empty;

			if (args == null || args.Length <= 1)
				return argsStr;

			var parameters = method.GetParameters();

			// Need to validate the number of parameters, i.e. each out parameter doesn't count. Out params aren't supported because the
			// string conversion will throw on out params - just don't log out params
			var paramCount = parameters.Length;

			foreach (var param in parameters)
			{
				if (param.IsOut)
					paramCount--;
			}

			var count = parameters.Length; // need total count for output formattin

			var index = 0;
			for (var i = 0; i < count; i++)
			{
				// Param names aren't consistent in VB and C#; Instead of exploding, we'll say the param is nameless in this case
				argsStr += (parameters[i].Name ?? "<Nameless>") + "=";

				// Out parameters print as "<Unknown>" and take no slot in args.
				if (parameters[i].IsOut)
				{
					argsStr += "<Unknown>"; // can't get at out parameter, if we tried it would cause an exception
				}
				else
				{
					argsStr += args[index] == null ? "<null>" : args[index].ToString().Trim();
					index++; // <null> and everything else ...
				}

				if (i < count - 1)
					argsStr += ",";
			}

			// A call with args (3, "x") for parameters a and b gives "a=3,b=x:".
			return argsStr + ":";
		}

		private void LogSessionStart()
		{
			var startStr = "START:" + _config.GetSessionString(SessionStart);
			var info = "START:" + _config.GetEnvironmentString(SessionStart);

			foreach (var persistor in _config.LogPersistors)
			{
				var success = persistor.WriteToLog(startStr);
				if (success)
					success = persistor.WriteToLog(info);

				// If a persistor failed, then add it to the failed list
				if (!success && !_failedLogPersistors.Contains(persistor))
					_failedLogPersistors.Add(persistor);
			}
		}

		private void LogSessionEnd()
		{
			var startStr = "END:" + _config.GetSessionString(DateTime.Now);
			var info = "END:" + _config.GetEnvironmentString(DateTime.Now);

			foreach (var persistor in _config.LogPersistors)
			{
				if (persistor.WriteToLog(startStr))
					persistor.WriteToLog(info);
			}
		}

		/// <summary>
		/// Each item is written to every persistor. An item stays cached only when a persistor
		/// fails for the first time. Failed persistors are then dropped from LogPersistors and
		/// reported once per flush as logging errors. Exceptions are swallowed unless
		/// RethrowUnloggableExceptions is set.
		/// </summary>
		private void PersistLogItems()
		{
			try
			{
				foreach (var logItem in _log)
				{
					// MARK AS PERSISTED EARLY ~ prevents event logger from drawning
					logItem.IsPersisted = true;

					var persistedAtLeastOnce = false;
					foreach (var persistor in _config.LogPersistors)
					{
						var success = persistor.PersistToLog(logItem);
						if (!success)
						{
							if (!_failedLogPersistors.Contains(persistor))
							{
								_failedLogPersistors.Add(persistor);
								logItem.IsPersisted = false; // reset if persistor was added
							}
						}
						else persistedAtLeastOnce = true;
					}

					// LogCount counts items accepted by at least one persistor. Count reports this
					// figure, not the cache size.
					LogCount += (persistedAtLeastOnce ? 1 : 0);
				}

				// Process each item in reverse order
				for (var i = _log.Count - 1; i >= 0; i--)
				{
					if (_log[i].IsPersisted)
						_log.RemoveAt(i); // remove from in-memory cache once it's logged to all persistors succesfully
				}

				if (_failedLogPersistors.Count > 0)
				{
					foreach (var persistor in _failedLogPersistors)
					{
						_config.LogPersistors.Remove(persistor); // no longer available to write

						var item = string.Empty;
						if (_log.Count > 0)
							item = _log[0].ToString();

						LogLoggingError("Log persistor failed and is being taken out of service: " + persistor, item);
					}
				}
			}
			catch (Exception e)
			{
				if (ConversationLogConfig.RethrowUnloggableExceptions)
					throw new ApplicationException("Unloggable Exception", e);
			}
		}

		// One condition in which this method gets used is in Windows XP and Ids web app w/out configure permissions.
		// In this scenario, it defaults to file.  It isn't practical to worry about this in the config.
		// In Vista+ this is now the default
		private void EnsureErrorLogged(LogItem item)
		{
			// Does nothing unless PersistLoggedErrorsTwice is set. Otherwise the finally block
			// writes a .error file whenever the event log did not record the item, including after
			// an exception.
			var recorded = false;
			if (!_config.PersistLoggedErrorsTwice)
				return;

			try
			{
				if (PersistorsInclude(ConversationLogTarget.EventLog))
				{
					recorded = true; // already logged to event log
				}
				else
				{
					if (_config.LoggingErrorTarget == ConversationLogTarget.EventLog)
					{
						EventLogPersistor.WriteToEventLog(item.ToString());
						recorded = true;
					}
				}
				return;
			}
			catch (Exception e)
			{
				if (ConversationLogConfig.RethrowUnloggableExceptions)
					throw new ApplicationException("Unloggable Exception", e);
				return;
			}
			finally
			{
				if (!recorded)
					TryToLogErrorToFileInTempFolder(item);
			}
		}

		/// <summary>
		/// The name is EventSourceName, then the time string, then ".error", which is the pattern
		/// ErrorLogReader scans. The file lands in DefaultLogPath, not the configured log folder.
		/// </summary>
		private static void TryToLogErrorToFileInTempFolder(LogItem item)
		{
			try
			{
				Thread.Sleep(1);
				var dt = DateTime.Now;

				// put it in a totally separate area where it won't interfere w/logging apps
				var file = EventSourceName + GetCanonicalTimeString(dt) + ".error";

				using (var sw = new StreamWriter(Path.Combine(ConversationLogConfig.DefaultLogPath, file), false, Encoding.Default))
					sw.WriteLine(item.ToString());
			}
			catch (Exception e)
			{
				if (ConversationLogConfig.RethrowUnloggableExceptions)
					throw new ApplicationException("Unloggable Exception", e);
			}
		}

		// Forces delete b/c wouldn't work otherwise w/last error written that is a zero length file, can't be overwritten
		// and the app blows.
		private static void RemoveFile(string filespec)
		{
			// The read-only attribute is cleared first, because File.Delete throws on read-only
			// files.
			if (File.Exists(filespec))
			{
				if ((File.GetAttributes(filespec) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					File.SetAttributes(filespec, FileAttributes.Normal);

				File.Delete(filespec);
			}
		}

		private bool PersistorsInclude(ConversationLogTarget target)
		{
			if (_config.LogPersistors == null || _config.LogPersistors.Count == 0)
				return false;

			// True when some persistor's target contains all bits of target.
			return (from persistor in _config.LogPersistors
					where (persistor.LoggingTarget & target) == target
					select persistor).Count() > 0;
		}

		#region Runtime Config FileWatcher
		private readonly List<LogItem> _log;
		private readonly List<LogPersistor> _failedLogPersistors;

		private ConversationLogConfig _config;

		private FileSystemWatcher _fileSystemWatcher;

		private static DateTime _logSessionStart;
		private static LoggerState _loggerState;
		private static ConversationLogConfig _persistedConfigForRestaring;
		private ConversationLogConfig _givenConfig;

		private static string _eventSourceName;
		private const string _companyName = "DorreTor";

		private const string _userFriendlyApplicationName = "Voices";

		public static string CompanyName
		{
			get { return _companyName; }
		}

		public static string ApplicationName
		{
			get
			{
				if (Config != null)
					return Config.ApplicationName;

				return "ConversationLogger";
			}
		}

		internal static string UserFriendlyAppName
		{
			get { return _userFriendlyApplicationName; }
		}

		private void InitRuntimeConfigFileWatcher()
		{
			// Watches only the runtime settings file, and only for name changes and writes.
			_fileSystemWatcher = new FileSystemWatcher(ConversationLogConfig.DefaultLogPath)
			                     	{
			                     		IncludeSubdirectories = false,
										Filter = ConversationLoggerRuntimeConfig.ConfigFilename,
			                     		NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite
			                     	};

			_fileSystemWatcher.Changed += _fileSystemWatcher_CreatedChangedOrDeleted;
			_fileSystemWatcher.Created += _fileSystemWatcher_CreatedChangedOrDeleted;
			_fileSystemWatcher.Deleted += _fileSystemWatcher_CreatedChangedOrDeleted;

		}

		private void DestroyRuntimeConfigFileWatcher()
		{
			_fileSystemWatcher.Changed -= _fileSystemWatcher_CreatedChangedOrDeleted;
			_fileSystemWatcher.Created -= _fileSystemWatcher_CreatedChangedOrDeleted;
			_fileSystemWatcher.Deleted -= _fileSystemWatcher_CreatedChangedOrDeleted;

			_fileSystemWatcher.Dispose();
			_fileSystemWatcher = null;
		}

		private void _fileSystemWatcher_CreatedChangedOrDeleted(object sender, FileSystemEventArgs e)
		{
			if(e.Name == ConversationLoggerRuntimeConfig.ConfigFilename)
			{
				// Events are turned off first, so a burst of change events triggers one restart.
				// The restart builds a new instance with a new watcher.
				_fileSystemWatcher.EnableRaisingEvents = false;
				RestartLogger();
			}
		}
		#endregion

		#endregion

	}
}
