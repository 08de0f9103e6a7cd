using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media.Effects;

namespace MessageWindow
{
    /// <summary>
    /// Interaction logic for ProgressMsg.xaml
    /// </summary>
    public partial class ProgressMsg : Window
    {
        /// <summary>
        /// Used for hiding the "close" menu until async is working correctly
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x80000;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressMsg()
        {
            InitializeComponent();
            // The constructor publishes itself as the shared instance, which is why SetWaitForIdle
            // discards the result of new.
            _instance = this;
            _isCurrentlyWaiting = false;
        }
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private static ProgressMsg _instance;
        private static bool _isCurrentlyWaiting;
        private Window _parentWindow;

        public static bool IsEnabled { get; set; }

        /// <summary>
        /// Used for hiding the "close" menu until async is working correctly
        /// </summary>
        public static bool SupportsAsyncOperation { get; set; }

        /// <summary>
        /// Sets the mouse wait cursor to be visible
        /// </summary>
        public static void SetWaitCursor()
        {
            SetWaitCursor(FindTopmostVisibleWindow());
        }
        public static void SetWaitCursor(Window parentWindow)
        {
            // When disabled, these calls do nothing; IsEnabled defaults to false.
            if (!IsEnabled) return;
            SetWaitForIdle();
            _instance._parentWindow = parentWindow;
            _instance._parentWindow.Cursor = Cursors.Wait;
        }

        /// <summary>
        /// Sets the wait cursor as well as a custom message
        /// </summary>
        /// <param name="message"></param>
        public static void SetProgressMessage(string message)
        {
            SetProgressMessage(new[] { message });
        }
        public static void SetProgressMessage(string[] message)
        {
            if (!IsEnabled) return;
            SetProgressMessage(message, FindTopmostVisibleWindow());
        }
        public static void SetProgressMessage(string[] message, Window parentWindow)
        {
            if (!IsEnabled) return;
            SetWaitCursor(parentWindow);
            // A leading line break is added first, and each message line is followed by one.
            _instance.TBMessage.Inlines.Clear();
            _instance.TBMessage.Inlines.Add(new LineBreak());            
            foreach (var line in message)
            {
                _instance.TBMessage.Inlines.Add(line);
                _instance.TBMessage.Inlines.Add(new LineBreak());
            }            

            _instance.Owner = _instance._parentWindow;
            _instance.Show();
            ForceUIToUpdate();
        }

        /// <summary>
        /// Resolves the issue with some WPF update barrage
        /// </summary>
        private static void ForceUIToUpdate()
        {
            var frame = new DispatcherFrame();
            // A dispatcher frame is pushed with a queued Background-priority callback that ends it,
            // so queued rendering and layout work runs before this method returns.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate
            {
                frame.Continue = false;
                return null;
            }), null);
            Dispatcher.PushFrame(frame);            
        }

        /// <summary>
        /// Turns off the wait cursor and stops the thread from waiting for a command
        /// </summary>
        public static void ClearWaitCursor()
        {
            // The async flag is reset first so the shutdown below is not skipped.
            SupportsAsyncOperation = false;
            TurnOffProgressIndicators();
        }

        /// <summary>
        /// Closes the progress window
        /// </summary>
        public static void Terminate()
        {
            // A closed window cannot be shown again, so the next message makes a new one.
            if (_instance != null) _instance.Close();
            _instance = null;
        }        
        
        // Loop through all the windows known and return the topmost one that's visible        
        private static Window FindTopmostVisibleWindow()
        {
            // The progress window itself is excluded; Last throws when no other window is visible.
            var topWindow = Application.Current.Windows.Cast<Window>().Where(window => window != _instance && window.Visibility == Visibility.Visible).Last();

            return topWindow;
        }

        private static void SetWaitForIdle()
        {
            if (_instance == null)
            {
                new ProgressMsg();
            }
            // Only one idle cleanup is queued at a time; the flag is cleared again when that
            // cleanup runs.
            if (_isCurrentlyWaiting) return;

            // Cleanup is queued at ApplicationIdle priority, so the cursor and window are reset
            // only once the dispatcher has drained the pending work.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(TurnOffProgressIndicators));
            _isCurrentlyWaiting = true;
        }
        private static void TurnOffProgressIndicators()
        {
            // While an async operation is flagged, the idle cleanup does nothing and the
            // indicators stay on until ClearWaitCursor resets the flag.
            if (SupportsAsyncOperation) return;
            // Every application window gets the arrow cursor, not only the recorded parent window.
            foreach (Window t in Application.Current.Windows) t.Cursor = Cursors.Arrow;
            _isCurrentlyWaiting = false;
            if (_instance == null) return;
            // The owner is detached before closing so the parent window is left in place.
            _instance.Owner = null;
            if (_instance.IsLoaded) _instance.Close();
            // A new instance is created on the next wait request, because a closed WPF window
            // cannot be shown again.
            _instance = null;
        }

        /// <summary>
        /// Used for hiding the "close" menu until async is working correctly
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // Clearing WS_SYSMENU removes the title-bar system menu and its close button; this
            // needs the handle, which exists once the window has loaded.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }
    }
}
