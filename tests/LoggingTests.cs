/*
 * Drives the conversation logger end to end, writing to a real log folder and reading back what
 * lands there. StartLogging builds and installs a file-only configuration, each test logs through
 * the static ConversationLogger, and the test then checks the file text or parses it with
 * FileLogReader or ErrorLogReader. Because the logger is static, each test's session must end
 * before the next begins; Dispose ends it after every test, and some tests end it earlier so that
 * the file is complete before they read it. The later tests check the exception unpacker, the
 * error-file fallback and the log item string forms on their own.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using IxriRel;
using MembershipServicesClient;
using Xunit;

namespace PrepMembershipSetup.Tests
{
  /// <summary>
  /// xUnit makes a new instance for each test and disposes it afterwards, so Dispose runs once per
  /// test whether or not the test itself ended the session.
  /// </summary>
  public class LoggingTests : IDisposable
  {
    /// <summary>Sets the logger up as App.Application_Startup does; returns the log file.</summary>
    private static string StartLogging(ConversationLogLevel level = ConversationLogLevel.Complete, bool readable = true,
      ConversationLogStyle style = ConversationLogStyle.AutoFlush, ConversationLogTarget errorTarget = ConversationLogTarget.FileOnly)
    {
      // Target is fixed to FileOnly, so the persistor list built from this configuration is
      // expected to hold exactly one FileLogPersistor, which the final Single call relies on.
      var logConfig = new ConversationLogConfig
      {
        Target = ConversationLogTarget.FileOnly,
        LoggingErrorTarget = errorTarget,
        LogFolderPath = MembershipHelpers.GetCompanyLoggingPath(),
        LoggingLevel = level,
        LogStyle = style,
        PersistLoggedErrorsTwice = false,
        UserDataPath = MembershipHelpers.GetUsersAppDataPath(MachineIdentifier.GetGuestUser(), MembershipDesktopLocation.SpanishFluencyPrep)
      };
      // The persistors are created from the configuration before InitializeLogging receives it;
      // the loop below finds them through ConversationLogger.Config.
      logConfig.CreateLogPersistors();
      ConversationLogger.InitializeLogging(logConfig);
      // The readable-text switch is set on the persistors after initialization, so items logged
      // from here on use the chosen form; the theory test relies on this to produce both file
      // formats.
      foreach (LogPersistor lp in ConversationLogger.Config.LogPersistors)
        if (lp.LoggingTarget == ConversationLogTarget.FileOnly) lp.PersistUsingReadableText = readable;
      // Single throws if the configuration produced no file persistor or more than one, which
      // makes a wrong setup fail here instead of in a later assertion.
      return ConversationLogger.Config.LogPersistors.OfType<FileLogPersistor>().Single().Filespec;
    }

    public void Dispose()
    {
      // Ending a session that a test has already ended is expected to be harmless, because several
      // tests call EndSession themselves and this still runs afterwards.
      ConversationLogger.EndSession();
    }

    /// <summary>
    /// Logs four items in a fixed order, one of each kind; the reader test checks the levels in
    /// that order: Errors, Errors, UserAction, Debug.
    /// </summary>
    private static void LogOneOfEach()
    {
      // The nested exception is flattened as "(1):outer~~(2):inner~~": each level's message is
      // numbered from 1 and followed by ~~.
      ConversationLogger.LogError(new InvalidOperationException("outer", new ArgumentException("inner")));
      ConversationLogger.LogError("plain error", "at Somewhere()");
      ConversationLogger.LogUserAction(ConversationLogUserAction.StartApp, "started");
      ConversationLogger.LogDebugInfo(false, "debug message");
    }

    [Fact]
    public void ItemsLandInTheLogFileBetweenStartAndEnd()
    {
      var file = StartLogging();
      Assert.Equal(MembershipHelpers.GetCompanyLoggingPath(), Path.GetDirectoryName(file));
      LogOneOfEach();
      // Count shows that all four items are held before the session ends; Complete is the default
      // level, so the debug item is kept.
      Assert.Equal(4, ConversationLogger.Count);
      // The session is ended before the file is read so that the END header lines are written.
      ConversationLogger.EndSession();

      var lines = File.ReadAllLines(file);
      Assert.StartsWith("START:Logged at", lines[0]);
      Assert.StartsWith("START:Targets=", lines[1]);
      var text = File.ReadAllText(file);
      foreach (var expected in new[] { "(1):outer~~(2):inner~~", "plain error", "started", "debug message" })
        Assert.Contains(expected, text);
      Assert.StartsWith("END:Logged at", lines[lines.Length - 2]);
      Assert.StartsWith("END:Targets=", lines[lines.Length - 1]);
    }

    [Fact]
    public void LevelWithoutDebugDropsDebugItems()
    {
      // Here the level is UserAction, so the debug item must be dropped while the user action is
      // kept.
      var file = StartLogging(ConversationLogLevel.UserAction);
      ConversationLogger.LogDebugInfo(false, "hidden debug");
      ConversationLogger.LogUserAction(ConversationLogUserAction.Play, "shown action");
      // The file is read without ending the session, which works because the AutoFlush default
      // writes each item as it is logged.
      var text = File.ReadAllText(file);
      Assert.DoesNotContain("hidden debug", text);
      Assert.Contains("shown action", text);
    }

    [Fact]
    public void ManualFlushKeepsItemsUntilFlush()
    {
      // With ManualFlush the item stays in memory: the file holds the START header but not the
      // item until Flush is called.
      var file = StartLogging(style: ConversationLogStyle.ManualFlush);
      ConversationLogger.LogUserAction(ConversationLogUserAction.Stop, "waiting item");
      Assert.DoesNotContain("waiting item", File.ReadAllText(file));
      ConversationLogger.Flush();
      Assert.Contains("waiting item", File.ReadAllText(file));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FileLogReaderReadsBothFormsThePersistorWrites(bool readable)
    {
      // Runs once with readable text and once without, showing that FileLogReader parses both
      // forms and yields the same fields.
      var file = StartLogging(readable: readable);
      LogOneOfEach();
      ConversationLogger.EndSession();

      var items = new FileLogReader(file).Items;
      Assert.Equal(new[] { ConversationLogLevel.Errors, ConversationLogLevel.Errors, ConversationLogLevel.UserAction, ConversationLogLevel.Debug },
        items.Select(i => i.Level).ToArray());
      Assert.Contains("(1):outer~~(2):inner~~", items[0].Data);
      Assert.Contains("plain error", items[1].Data);
      // The second argument of LogError comes back as CallStack, and for a user action the enum
      // name comes back as Method and the text as Data.
      Assert.Contains("at Somewhere()", items[1].CallStack);
      Assert.Equal("StartApp", items[2].Method);
      Assert.Equal("started", items[2].Data);
      Assert.Equal("debug message", items[3].Data);
      // TimeLogged is rebuilt from the file, so only its date is compared, against today.
      Assert.Equal(DateTime.Today, items[3].TimeLogged.Date);
    }

    [Fact]
    public void RuntimeOverrideSwitchesDebugLoggingOn()
    {
      var file = StartLogging(ConversationLogLevel.UserAction);
      try
      {
        // Turning the override on returns true and leaves a runtime configuration file behind,
        // which ExistsRuntimeConfig finds.
        Assert.True(ConversationLogger.SetConversationLoggingOverride(true));
        Assert.True(ConversationLogger.ExistsRuntimeConfig());
        // The code's file watcher restarts the logger when the file appears, but may read it half written;
        // the program's next start reads the whole file.
        ConversationLogger.EndSession();
        // Although UserAction is asked for again, the runtime file found at start raises the level
        // to Debug, so a debug item now reaches the file.
        file = StartLogging(ConversationLogLevel.UserAction);
        Assert.Equal(ConversationLogLevel.Debug, ConversationLogger.Config.LoggingLevel);
        ConversationLogger.LogDebugInfo(false, "debug after override");
        Assert.Contains("debug after override", File.ReadAllText(file));
      }
      finally
      {
        // Turning the override off returns false; it is in finally so that the runtime file is
        // removed even when an assertion fails, since it would otherwise change the level of every
        // later test.
        Assert.False(ConversationLogger.SetConversationLoggingOverride(false));
      }
      Assert.False(ConversationLogger.ExistsRuntimeConfig());
      // The file watcher has restarted the logger with the program's own settings.
      Assert.Equal(ConversationLogLevel.UserAction, ConversationLogger.Config.LoggingLevel);
    }

    [Fact]
    public void PlainTextLogIsReadWithA24HourHeaderAndRefreshed()
    {
      using (var folder = new TempFolder())
      {
        var file = folder.File("plain.log");
        // A plain-text item: the PTF header, then lines prefixed with |. The logged time is
        // 14:05:09 and two seconds have elapsed since start, so the expected time is 14:05:11;
        // "03/04/2015" is read day first as 3 April.
        File.WriteAllLines(file, new[] { "PTF:1", "|Seconds elapsed since start: 2", "|Logged at 03/04/2015 14:05:09, App=x", "|at Somewhere()" });
        var reader = new FileLogReader(file);
        Assert.Equal(new DateTime(2015, 4, 3, 14, 5, 11), reader.Items.Single().TimeLogged);
        // Refresh re-reads the same file and must not add the item a second time.
        reader.Refresh();
        Assert.Single(reader.Items);
      }
    }

    [Fact]
    public void DisabledRuntimeOverrideIsIgnored()
    {
      // The state-change handler keeps the last message, which shows why the runtime file was not
      // applied.
      var message = string.Empty;
      EventHandler<LoggerStateChangedEventArgs> started = (sender, args) => message = args.Message;
      // The runtime file asks for Debug but is disabled, so the level must stay at UserAction.
      new ConversationLoggerRuntimeConfig { IsEnabled = false, LoggingLevel = ConversationLogLevel.Debug }.Save(ConversationLogConfig.GetDefaultRuntimeConfigPath());
      ConversationLogger.LoggerStateChanged += started;
      try
      {
        StartLogging(ConversationLogLevel.UserAction);
        Assert.Equal(ConversationLogLevel.UserAction, ConversationLogger.Config.LoggingLevel);
        Assert.Contains("ignored because IsEnabled was set to False", message);
      }
      finally
      {
        ConversationLogger.LoggerStateChanged -= started;
        // Ended first, so that no file watcher restarts the logger when the file goes.
        ConversationLogger.EndSession();
        File.Delete(ConversationLogConfig.GetDefaultRuntimeConfigPath());
      }
    }

    [Fact]
    public void ExceptionUnpackerGivesEachLevel()
    {
      Exception nested;
      // The outer exception is thrown so that it carries a stack trace; the inner one never is, so
      // its trace level is empty and splits to "(2):~~".
      try { throw new InvalidOperationException("outer", new ArgumentException("inner")); }
      catch (Exception ex) { nested = ex; }

      var unpacked = new ExceptionUnpacker(nested);
      Assert.Equal("(1):outer~~(2):inner~~", unpacked.Message);
      // FriendlyMessage drops the numbering and the ~~ separators and follows each message with
      // two spaces.
      Assert.Equal("outer  inner  ", unpacked.FriendlyMessage);
      Assert.Equal(2, unpacked.ContainedExceptionsCount);
      Assert.Equal(new[] { "(1):outer~~", "(2):inner~~" }, ExceptionUnpacker.Split(unpacked.Message));
      var traces = ExceptionUnpacker.Split(unpacked.StackTrace);
      Assert.Equal(2, traces.Count);
      Assert.Contains(nameof(ExceptionUnpackerGivesEachLevel), traces[0]);
      Assert.Equal("(2):~~", traces[1]);
      // Split of null gives an empty list, not an exception.
      Assert.Empty(ExceptionUnpacker.Split(null));
    }

    [Fact]
    public void UnloggableErrorGoesToAnErrorFile()
    {
      // Each time is moved back one second so that items written within the same second as the
      // start are still read.
      var start = DateTime.Now.AddSeconds(-1);
      // Called without a running session; the error is expected in a temp error file that names
      // EventLog as its original target and carries the extra data as "Additional Data".
      LogPersistor.EnsureErrorLogged(new Exception("event log unavailable"), "extra data");
      var reader = new ErrorLogReader(LogItemPersistanceSource.TempFile, ConversationLogger.EventSourceName, start);
      var item = reader.Items.Single(i => i.Data.Contains("(1):event log unavailable~~"));
      Assert.Contains("Original target was EventLog", item.Data);
      Assert.Equal(LogItemPersistanceSource.TempFile, item.Source);
      Assert.Single(reader.Items, i => i.Data.Contains("Additional Data: extra data"));
    }

    [Fact]
    public void FailingPersistorIsTakenOutOfService()
    {
      var start = DateTime.Now.AddSeconds(-1);
      // Logging errors reach a .error file, not the File target; the UnitTesting error target writes it
      // directly, where the event log's path stops after its per-process cap of entries.
      var file = StartLogging(errorTarget: ConversationLogTarget.UnitTesting);
      // Replacing the log file with a directory of the same name makes the next write fail, and
      // the failing persistor is then removed from the list.
      File.Delete(file);
      Directory.CreateDirectory(file);
      ConversationLogger.LogUserAction(ConversationLogUserAction.Pause, "cannot be written");
      Assert.Empty(ConversationLogger.Config.LogPersistors);
      var reader = new ErrorLogReader(LogItemPersistanceSource.TempFile, ConversationLogger.EventSourceName, start);
      Assert.Contains(reader.Items, i => i.Data.Contains("Log persistor failed and is being taken out of service"));
      // The directory is removed so that later runs can create the log file again.
      Directory.Delete(file);
    }

    [Fact]
    public void LogItemStringFormsRoundTrip()
    {
      StartLogging();
      var action = new LogItemUserAction(ConversationLogUserAction.ChangeVolume, "to 7");
      // The user action string form holds its time to three decimal places, so the seconds are
      // compared rounded to 3 places.
      var back = (LogItemUserAction)ConversationLogger.CreateLogItemFromLogString(action.ToLogString());
      Assert.Equal(ConversationLogUserAction.ChangeVolume, back.UserAction);
      Assert.Equal("to 7", back.UserActionInfo);
      Assert.Equal(Math.Round(action.Occurred.TotalSeconds, 3), back.Occurred.TotalSeconds, 3);

      var debug = new LogItemDebug("msg", "Method", "a=1:", "<-Caller");
      var debugBack = (LogItemDebug)LogItemDebug.CreateFromLogString(debug.ToLogString());
      Assert.Equal(new[] { "msg", "Method", "a=1:", "<-Caller" },
        new[] { debugBack.Message, debugBack.MethodName, debugBack.MethodArgs, debugBack.MethodCallStack });

      var error = new LogItemError("boom", "<-Stack", "meta");
      // The plain form of an error begins with "PTF:4", a newline and the elapsed-seconds line.
      Assert.StartsWith("PTF:4" + Environment.NewLine + "|Seconds elapsed since start: ", error.ToPlainString());
      var errorBack = (LogItemError)LogItemError.CreateFromLogString(error.ToLogString());
      // The rebuilt ErrorString starts with a newline and then the metadata line before the
      // message, so the first newline is cut off before comparing.
      Assert.Equal("meta" + Environment.NewLine + "boom", errorBack.ErrorString.Substring(Environment.NewLine.Length));

      // A string carrying no level token gives LoggingError.
      Assert.Equal(ConversationLogLevel.LoggingError, LogItem.LevelFromToken("no token here"));
    }
  }
}
