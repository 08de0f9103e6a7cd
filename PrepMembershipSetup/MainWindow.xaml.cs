/*
 * A setup window whose buttons each lead the user through one setup step. Most buttons open a
 * modal explanation dialog for their step. The microphone button first shows any problem that
 * SpeechInfo reports. The media player button explains only when its test dialog reports that
 * video did not play. The login button logs in through the membership web service. Links inside
 * the explanation dialogs are handed to Hyperlink_RequestNavigate, which opens them outside the
 * program.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using LorreLin;
using MembershipServicesClient;
using ExplainDialogPurpose = PrepMembershipSetup.ExplainTextDisplay.ExplainDialogPurpose;

namespace PrepMembershipSetup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: one button for each setup step.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prints the document that the delegate builds; the help pages call this.
        /// </summary>
        public void StartPrint(Func<FlowDocument> getFormattedDoc)
        {
            new PrintHandler(this, MembershipDesktopLocation.SpanishFluencyPrep).StartPrint(getFormattedDoc);
        }

        private void ShowExplanation(ExplainDialogPurpose purpose)
        {
            new ExplainTextDisplay(purpose, Hyperlink_RequestNavigate) { Owner = this }.ShowDialog();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the system's handler for its scheme, such as the default browser
            // for an http address.
            Process.Start(e.Uri.AbsoluteUri);
            // Marks the event as handled so that no later handler acts on the same link.
            e.Handled = true;
        }

        private void ButtonLanguagePack_Click(object sender, RoutedEventArgs e)
        {
            ShowExplanation(ExplainDialogPurpose.InstallSpeechRecognizerEngine);
        }

        private void ButtonKeyboard_Click(object sender, RoutedEventArgs e)
        {
            ShowExplanation(ExplainDialogPurpose.InstallForeignLanguageKeyboard);
        }

        private void ButtonEarphones_Click(object sender, RoutedEventArgs e)
        {
            ShowExplanation(ExplainDialogPurpose.Earphones);
        }

        private void ButtonMicrophone_Click(object sender, RoutedEventArgs e)
        {
            string problem = SpeechInfo.CheckMicrophoneStatus();
            // The explanation dialog opens whatever the check returns; the message box only comes
            // first when there is a problem.
            if (!string.IsNullOrEmpty(problem))
                MessageBox.Show(this, problem, "Microphone", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            ShowExplanation(ExplainDialogPurpose.SetupMicrophone);
        }

        private void ButtonMediaPlayer_Click(object sender, RoutedEventArgs e)
        {
            var test = new TestMP { Owner = this };
            test.ShowDialog();
            // VideoIsWorking is read only after ShowDialog returns, once the test dialog has
            // closed.
            if (!test.VideoIsWorking)
                ShowExplanation(ExplainDialogPurpose.MediaPlayer);
        }

        private void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            AppUser user = new ServiceClient(MembershipHelpers.WebServiceAddress).LoginUser();
            // A null user means the login did not succeed, so the label shows "Not logged in"
            // rather than a name.
            LoggedInUser.Text = user == null ? "Not logged in" : "Logged in: " + user.UserName;
        }
    }
}
