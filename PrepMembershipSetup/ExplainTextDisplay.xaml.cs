/*
 * Shows a dialog whose flow document viewer is filled with instructions chosen by an
 * ExplainDialogPurpose value, and can rebuild the same instructions as a separate document for
 * printing. The constructor sets the title and calls the matching FlowDocFormatHelper method on
 * the viewer's document, which GetRefreshedFlowDoc first empties or replaces. Each helper is
 * created fresh around the application's main window, cast to MainWindow. Printing hands
 * GetFlowDocForPrinting to the main window's StartPrint, so the printed copy is built from
 * _dialogPurpose into a new document that never enters the viewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Navigation;

using Microsoft.Win32;


using System.Runtime.InteropServices;
using System.Timers;

using MembershipServicesClient;
using ConversationBase;
using System.Windows.Media;

using MessageWindow;


namespace PrepMembershipSetup
{
    /// <summary>
    /// Interaction logic for ExplainTextDisplay.xaml
    ///
    /// This form is thrown up by the MainWindow when a non image, document explaining something, is required and then
    /// placed into the the MainWindow via ShowDialog()
    /// </summary>
    public partial class ExplainTextDisplay : Window
    {
        private RequestNavigateEventHandler _hyperlinkMethod;
        private ExplainDialogPurpose _dialogPurpose;

        private string _text;

        public ExplainTextDisplay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so DocViewer exists before the switch
        /// fills it. The handler is also kept for the print rebuild. Any value outside the five
        /// enum members, such as a cast integer, throws before the window is shown.
        /// </summary>
        public ExplainTextDisplay(ExplainDialogPurpose purpose, RequestNavigateEventHandler hyperlinkMethod, string text = null)
            : this()
        {
            _dialogPurpose = purpose;
            _hyperlinkMethod = hyperlinkMethod;
            _text = text;

            // Determine what should be put in the window
            Title = "DorreTor Spanish Fluency Membership Setup";   // Default in case of lack of any specific purpose

            switch (purpose)
            {
                case ExplainDialogPurpose.InstallSpeechRecognizerEngine:
                    Title = "How to Install the Spanish Language Pack";
                    GetFlowDocHelper().GetLanguagePackInstallInstructions(GetRefreshedFlowDoc(), _hyperlinkMethod);
                    break;

                case ExplainDialogPurpose.InstallForeignLanguageKeyboard:
                    Title = "How to Install a Spanish Language Keyboard";
                    GetFlowDocHelper().GetLanguageKeyboardInstallInstructions(GetRefreshedFlowDoc(), _hyperlinkMethod);
                    break;

                case ExplainDialogPurpose.SetupMicrophone:
                    Title = "How to Setup or Troubleshoot a Microphone";
                    GetFlowDocHelper().GetMicrophoneInstructions(GetRefreshedFlowDoc(), _hyperlinkMethod);
                    break;

                case ExplainDialogPurpose.Earphones:
                    Title = "Information on Sound Devices";
                    // Sound device info takes a width instead of a link handler. A window 800 wide
                    // passes 784 here, while the print copy passes 0.
                    GetFlowDocHelper().GetSoundDeviceInfo(GetRefreshedFlowDoc(), this.Width - 16, null);
                    break;

                case ExplainDialogPurpose.MediaPlayer:
                    Title = "Enabling the Media Player";
                    GetFlowDocHelper().GetMediaPlayerInstructions(GetRefreshedFlowDoc(), _hyperlinkMethod);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("purpose", purpose, null);

            }

        }


        /// <summary>
        /// A new helper is made on every call, so no helper state carries over from one document to
        /// the next.
        /// </summary>
        private FlowDocFormatHelper GetFlowDocHelper()
        {
            return new FlowDocFormatHelper(ParentWindow);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the main window is some other Window type, and
        /// yields null if there is no main window.
        /// </summary>
        private MainWindow ParentWindow
        {
            get
            {
                return (MainWindow) Application.Current.MainWindow;
            }
        }

        /// <summary>
        /// Retrieves the flow doc ready to be customized by getting an existing one or creating a new one the first time through.
        /// In either case, all blocks are cleared from the document if it already exists.
        /// </summary>
        /// <returns></returns>
        private FlowDocument GetRefreshedFlowDoc()
        {
            // Reusing the viewer's document and clearing only its blocks means a second fill
            // replaces the first instead of appending to it.
            FlowDocument doc = DocViewer.Document;
            if (doc == null)
            {
                // Create a new one and put it into viewer
                doc = new FlowDocument();
                DocViewer.Document = doc;
            }
            else
            {
                // The doc exists, so clear it all out.
                try
                {
                    doc.Blocks.Clear();
                }
                catch (Exception)
                {
                    // If clearing fails, fall back on just creating a new one.
                    doc = new FlowDocument();
                    DocViewer.Document = doc;
                }
            }

            // Runs on every path, including the fallback, so the caller always gets a document
            // that is attached to the viewer, laid out and enabled.
            DocViewer.UpdateLayout();
            doc.IsEnabled = true;

            return doc;
        }

        private void ButtonDone_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            MainWindow parWin = (MainWindow)Application.Current.MainWindow;
            // With no main window, the click does nothing.
            if (parWin != null)
            {
                try
                {
                    // Both buttons stay disabled for the length of the StartPrint call, and the
                    // finally block re-enables them even if StartPrint throws.
                    ButtonPrint.IsEnabled = false;
                    ButtonDone.IsEnabled = false;

                    // StartPrint receives the builder method rather than a finished document.
                    parWin.StartPrint(GetFlowDocForPrinting);
                }
                finally
                {
                    ButtonPrint.IsEnabled = true;
                    ButtonDone.IsEnabled = true;
                }
            }
        }


        /// <summary>
        /// Builds a new document on each call from _dialogPurpose and leaves the viewer's document
        /// untouched. Each case sets Title again to the same text the constructor used. An instance
        /// made with the parameterless constructor keeps the field's default value,
        /// InstallSpeechRecognizerEngine, the enum's first member.
        /// </summary>
        internal FlowDocument GetFlowDocForPrinting()
        {
            FlowDocument doc = new FlowDocument();

            switch (_dialogPurpose)
            {
                case ExplainDialogPurpose.InstallSpeechRecognizerEngine:
                    Title = "How to Install the Spanish Language Pack";
                    GetFlowDocHelper().GetLanguagePackInstallInstructions(doc, null);
                    break;

                case ExplainDialogPurpose.InstallForeignLanguageKeyboard:
                    Title = "How to Install a Spanish Language Keyboard";
                    GetFlowDocHelper().GetLanguageKeyboardInstallInstructions(doc, _hyperlinkMethod);
                    break;

                case ExplainDialogPurpose.SetupMicrophone:
                    Title = "How to Setup or Troubleshoot a Microphone";
                    GetFlowDocHelper().GetMicrophoneInstructions(doc, null);
                    break;

                case ExplainDialogPurpose.Earphones:
                    Title = "Information on Sound Devices";
                    GetFlowDocHelper().GetSoundDeviceInfo(doc, 0, _hyperlinkMethod);
                    break;
                case ExplainDialogPurpose.MediaPlayer:
                    Title = "Enabling the Media Player";
                    GetFlowDocHelper().GetMediaPlayerInstructions(doc, _hyperlinkMethod);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return doc;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        public enum ExplainDialogPurpose
        {
            InstallSpeechRecognizerEngine,
            InstallForeignLanguageKeyboard,
            SetupMicrophone,
            Earphones,
            MediaPlayer
        }
    }
}
