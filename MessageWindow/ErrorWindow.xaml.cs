using System;
using System.IO;
using System.Windows;
using IxriRel;
using Microsoft.Win32;

namespace MessageWindow
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow
    {
        private readonly Exception _exception;

        /// <summary>
        /// Displays the error message in this window.
        /// </summary>
        /// <param name="errorMessage">The error message to be included in this window</param>
        /// <param name="details">Additional error message details</param>
        /// <param name="ex">Exception with additional information</param>
        /// <param name="hideDetails">Hide the details portion of the error window</param>
        /// <param name="showSaveToFileButton">Show a save to text file button?</param>
        /// <remarks>If either 'errorMessage' or 'details' are null, an empty string is used</remarks>
        public ErrorWindow(string errorMessage, string details, Exception ex, bool hideDetails, bool showSaveToFileButton = false)
        {
            InitializeComponent();

            if (!showSaveToFileButton)
            {
                ButtonSaveToTextFile.Visibility = Visibility.Hidden;
            }

            // Held so the saved report can be built from the exception itself rather than from the
            // displayed text.
            _exception = ex;

            ErrorMessage.Text = errorMessage ?? string.Empty;
            ErrorDetail.Text = details ?? string.Empty;

            // The label and the detail box are collapsed together, so no heading is left above a
            // missing box.
            LabelErrorDetail.Visibility = hideDetails ? Visibility.Collapsed : Visibility.Visible;
            ErrorDetail.Visibility = hideDetails ? Visibility.Collapsed : Visibility.Visible;

            // Stays false unless the user leaves through the support button, which lets the caller
            // tell that choice apart from a plain close.
            SendToSupport = false;
        }

        public ErrorWindow(string errorMessage, string details, Exception ex)
            : this(errorMessage, details, ex, false)
        {
        }

        public bool SendToSupport
        {
            get;
            private set;
        }

        #region DIRECT USER INPUT

        // ------------------------------------------------------------------
        //  Button to close the window
        // ------------------------------------------------------------------
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // ------------------------------------------------------------------
        //  Button to send the error information to the Support Center
        // ------------------------------------------------------------------
        private void ButtonSendToSupport_Click(object sender, RoutedEventArgs e)
        {
            SendToSupport = true;
            Close();
        }

        // ------------------------------------------------------------------
        //  Button to save information to a text file
        // ------------------------------------------------------------------
        private void SaveToTextFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Proposes a name stamped with the current time, so saves made at different
                // seconds get different default names.
                var savefileDialog = new SaveFileDialog
                {
                    FileName = GetUniqueErrorFilename(),
                    DefaultExt = ".txt",
                    Filter = "Text documents (.txt)|*.txt"
                };

                if (savefileDialog.ShowDialog() == true)
                {
                    // An I/O failure here is caught below and shown to the user; it does not close
                    // the error window.
                    File.WriteAllText(savefileDialog.FileName, GetErrorDescription());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to save to the specified file: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion DIRECT USER INPUT

        private string GetErrorDescription()
        {
            try
            {
                // With no exception, the report is built from the text shown in the window;
                // otherwise the exception is used.
                LogItemError error = _exception == null ? new LogItemError(ErrorMessage.Text, ErrorDetail.Text, string.Empty) : new LogItemError(_exception, string.Empty);

                // Get session header
                return ConversationLogger.Config.GetSessionString(DateTime.Now) + Environment.NewLine +
                        ConversationLogger.Config.GetEnvironmentString(DateTime.Now) + Environment.NewLine +
                        error;
            }
            catch (Exception)
            {
                // If the session or environment header cannot be built, the report falls back to the
                // text shown in the window.
                return (_exception == null ? "Missing some error information: " : string.Empty) + ErrorMessage.Text + Environment.NewLine + ErrorDetail.Text;
            }
        }

        private static string GetUniqueErrorFilename()
        {
            DateTime now = DateTime.Now;
            // {3,2} and {4,2} pad the hour and minute to width 2 with spaces, not zeros, e.g.
            // 9:05:07 on 3 Feb 2024 gives "ErrorMessage_2024-2-3- 9- 5-7.txt".
            return "ErrorMessage_" + string.Format("{0}-{1}-{2}-{3,2}-{4,2}-{5}.txt", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
        }
    }
}
