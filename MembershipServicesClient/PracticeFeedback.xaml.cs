/*
 * Dialog window shown after an activity: it names the activity in its intro text, asks whether the
 * preparation step was done and how satisfied the user is, and exposes the answers as
 * PreparationStepCompleted and PracticeSatisfaction. The close button stays disabled until
 * UpdateButtonState sees both questions answered with a satisfaction value above zero. Clicking it
 * records the answers and sets DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace MembershipServicesClient
{
    /// <summary>
    /// Interaction logic for PracticeFeedback.xaml
    /// </summary>
    public partial class PracticeFeedback : Window
    {
        /// <summary>
        /// Shown in green italics in the intro; empty when the parameterless constructor is used.
        /// </summary>
        private string _actionName = "";

        public PracticeFeedback()
        {
            InitializeComponent();
        }

       
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);


        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// GWL_STYLE selects the window style word for GetWindowLong and SetWindowLong; WS_SYSMENU
        /// is the system-menu bit within it.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        public PracticeFeedback(string actionName) : this()
        {
            _actionName = actionName;
        }

        /// <summary>
        /// 1 means preparation done, 2 means skipped, 0 until the close button is clicked.
        /// </summary>
        public int PreparationStepCompleted { get; private set; }

        /// <summary>
        /// The checked answer's Tag as a number, or 0 when it does not parse above zero.
        /// </summary>
        public int PracticeSatisfaction { get; private set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists by Loaded, so the style can be changed here; clearing
            // WS_SYSMENU removes the title bar's system menu and close box, leaving the dialog's
            // own button to finish.
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);

            // Clearing first replaces whatever inlines the intro held.
            tbIntro.Inlines.Clear();
            tbIntro.Inlines.Add(new Run("Assess your practice for the Activity you just completed "));
            tbIntro.Inlines.Add(new Run("("));
            tbIntro.Inlines.Add(new Italic(new Run(_actionName) { Foreground = Brushes.Green, FontSize = 13 }));
            tbIntro.Inlines.Add(new Run("): "));

        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            if (rbDidPreparation.IsChecked == true)
            {
                PreparationStepCompleted = 1;

            }
            else if (rbSkippedPreparation.IsChecked == true)
            {
                PreparationStepCompleted = 2;

            }

            var selectedSatisfaction = GetUsersSelectedSatisfaction();

            if (selectedSatisfaction > 0)
            {
                PracticeSatisfaction = selectedSatisfaction;

            }
            else
            {
                PracticeSatisfaction = 0;
            }

            // Assigning DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        /// <summary>
        /// Checks Yes, No and Not Sure in turn and keeps the Tag of the last checked one; returns
        /// -1 when none is checked or the Tag is not an integer.
        /// </summary>
        private int GetUsersSelectedSatisfaction()
        {
            string tag = string.Empty;
            if (rbYes.IsChecked == true)
            {
                tag = rbYes.Tag.ToString();

            }

            if (rbNo.IsChecked == true)
            {
                tag = rbNo.Tag.ToString();

            }

            if (rbNotSure.IsChecked == true)
            {
                tag = rbNotSure.Tag.ToString();

            }

            int selectedValue;

            if (int.TryParse(tag, out selectedValue)){
                return selectedValue;
            }

            return -1;
        }

        /// <summary>
        /// Re-checks whether the close button may be enabled whenever an answer changes.
        /// </summary>
        private void rbDidPreparation_Checked(object sender, RoutedEventArgs e)
        {
            UpdateButtonState();

        }

        private void cbSatisfaction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            var enableButton = false;

            // Both answers are needed, and a satisfaction Tag that does not parse to a positive
            // number keeps the button disabled even when a button is checked.
            if (rbDidPreparation.IsChecked == true || rbSkippedPreparation.IsChecked == true)
            {
                if (rbYes.IsChecked == true || rbNo.IsChecked == true || rbNotSure.IsChecked == true )
                {
                    if (GetUsersSelectedSatisfaction() > 0)
                    {
                        enableButton = true;

                    }
                }
            }

            this.ButtonClose.IsEnabled = enableButton;

        }
    }
}
