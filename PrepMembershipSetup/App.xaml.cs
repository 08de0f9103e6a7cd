using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using System.Threading;

using IxriRel;
using MembershipServicesClient;
using MessageWindow;

namespace PrepMembershipSetup
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// This app is simply responsible for checking to ensure only one instance is running, setting up logging and displaying unhandled exceptions.
    /// Otherwise there is nothing happening right here.
    /// </summary>
    public partial class App : Application
    {
        private Mutex _mutex;
        /// <summary>
        /// Process exit code used when a second copy finds the first one running.
        /// </summary>
        private const int _secondInstanceExit = -21;
        private static string _defaultMessageBoxTitle;
        /// <summary>
        /// SW_RESTORE for ShowWindow, which restores a minimized window of the running copy.
        /// </summary>
        private const int RestoreWindow = 9;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            _defaultMessageBoxTitle = "Spanish Fluency Membership Downloader";

            // Setup the mutex, create a new one since there is no prior
            bool isNewInstance;
            // The mutex name is machine-wide per session; the first copy gets initial ownership,
            // and keeping it in a field holds it for the life of the process.
            _mutex = new Mutex(true, "DorreTor.MembershipDownloader", out isNewInstance);   //The Mutex won't allow multiple instances of the app
            if (!isNewInstance)
            {
                // The return only leaves this handler; the process itself ends inside
                // HandleSecondInstance via Environment.Exit, before StartupUri can open a main
                // window.
                HandleSecondInstance();
                return;
            }

            //Setup the exception handling events
            DispatcherUnhandledException += Application_DispatcherUnhandledException;
            // Exceptions on other threads bypass the dispatcher handler, so they are routed here
            // too; these cannot be marked handled.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;   //Handles the exception where the main thread is not being used

            //Get the logging up and running
            ConversationLogConfig logConfig = new ConversationLogConfig
            {
                Target = ConversationLogTarget.FileOnly,
                LoggingErrorTarget = ConversationLogTarget.FileOnly,
                LogFolderPath = MembershipServicesClient.MembershipHelpers.GetCompanyLoggingPath(),
                LoggingLevel = ConversationLogLevel.Complete,
                PersistLoggedErrorsTwice = false,
                UserDataPath = MembershipHelpers.GetUsersAppDataPath(MachineIdentifier.GetGuestUser(), MembershipDesktopLocation.SpanishFluencyPrep)
            };
            logConfig.CreateLogPersistors();

            // assign the configuration options to the ConversationLogger.
            IxriRel.ConversationLogger.InitializeLogging(logConfig);

            // -- For all files, use readable text (that plays nice with xml) as that is the most universal format available --
            foreach (LogPersistor lp in ConversationLogger.Config.LogPersistors)
            {
                // Applied after InitializeLogging so it acts on the persistors the logger actually
                // holds.
                if (lp.LoggingTarget == ConversationLogTarget.FileOnly) lp.PersistUsingReadableText = true;
            }
        }

        static void HandleSecondInstance()
        {
            // Activate the main window of the currently running instance
            ActivateRunningAppInstance();
            Environment.Exit(_secondInstanceExit);
        }

        static void ActivateRunningAppInstance()
        {
            Process current = Process.GetCurrentProcess();
            string name = current.ProcessName;
            // When run under the debugger host the process name carries a ".vshost" suffix;
            // trimming it lets the search find the normal executable name.
            if (name.EndsWith(".vshost"))
                name = name.Substring(0, name.IndexOf(".vshost"));
            foreach (Process p in Process.GetProcessesByName(name))
            {
                // Ignore the current process
                if (p.Id != current.Id)
                {
                    // Only the first other process with this name is restored. A process without a
                    // main window has a zero handle, and nothing is shown.
                    ShowWindow(p.MainWindowHandle, RestoreWindow);
                    break;
                }
            }
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking it handled stops WPF from ending the process immediately, so the error
            // window can be shown; Shutdown in the finally ends it afterwards.
            e.Handled = true;
            ReportUnhandledException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception, in which case null is passed and the
            // generic message below is used. This may be raised on a worker thread, so the report
            // (its windows and Shutdown) runs on the UI thread.
            Dispatcher.Invoke(() => ReportUnhandledException(e.ExceptionObject as Exception));
        }

        private async void ReportUnhandledException(Exception ex)
        {
            try
            {
                string msgText, stackTrace;
                // Logged before any window is shown, so the record survives even if the dialog or
                // the send fails.
                ConversationLogger.LogError(ex);    //Ensure the exception is logged regardless of what the user does with the error window.
                ExceptionUnpacker unpacked;
                if (ex != null)
                {
                    unpacked = new ExceptionUnpacker(ex);
                    msgText = unpacked.Message;
                    stackTrace = unpacked.StackTrace;
                }
                else
                {
                    msgText = "An unknown error occurred on the main UI thread.";
                    stackTrace = ConversationLogger.GetStackTrace();
                }

                ErrorWindow win = new ErrorWindow(msgText, stackTrace, ex);
                win.ShowDialog();
                

                // The support message combines environment and session details with the error text
                // and stack trace.
                if (win.SendToSupport)
                {
                    // Send the problem to support along with the environment and session details.
                    string msg = ConversationLogger.Config.GetEnvironmentString(ConversationLogger.SessionStart) + Environment.NewLine
                        + ConversationLogger.Config.GetSessionString(ConversationLogger.SessionStart) + Environment.NewLine + msgText
                        + Environment.NewLine + stackTrace;
                    await MembershipHelpers.SendErrorMessageToSupport(_defaultMessageBoxTitle, msg, true);
                }
                else
                {
                    // Leave the application since it can't run.
                    MessageBox.Show("The application must exit:\n\nPlease contact Technical Support if this problem continues.", ConversationLogger.EventSourceName??string.Empty, MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
            catch (Exception exc)
            {
                // This should never happen, but what can you say?
                MessageBox.Show("There was an error processing another error: " + exc.Message, _defaultMessageBoxTitle);
            }
            finally
            {
                // Runs on every path, including after a failed report, so an unhandled error
                // always ends the application with exit code -1.
                Shutdown(-1);
            }
        }
    }
}
