using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ConversationBase {
    /// <summary>
    /// Interaction logic for FindText.xaml
    /// </summary>
    public partial class FindText : Window {

        #region Public event

        /// <summary>
        /// An event fired when the user requests the text search
        /// be commenced with the provided options.
        /// </summary>
        public event EventHandler<FindTextEventArgs> FindTextRequest;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public FindText() {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="title">The search dialog title.</param>
        /// <param name="labelFindWhat">The label next to the search text entry control.</param>
        /// <param name="checkWholeWordString">The search by whole words checkbox caption.</param>
        /// <param name="checkIgnoreAccentsString">The ignore accent marks checkbox caption.</param>
        /// <param name="buttonNextCaption">The caption of the request next match button.</param>
        public FindText(string title, string labelFindWhat,
                    string checkWholeWordString, string checkIgnoreAccentsString,
                    string buttonNextCaption)
            : this() {
            this.Title = title;
            LabelFindWhat.Content = labelFindWhat;
            CheckBoxWholeWord.Content = checkWholeWordString;
            CheckBoxIgnoreAccents.Content = checkIgnoreAccentsString;
            ButtonFindNext.Content = buttonNextCaption;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the search paramater text.
        /// </summary>
        public string Text {
            get {
                return TextBoxTextToFind.Text;
            }
            set {
                TextBoxTextToFind.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the search parameter is by whole words only.
        /// </summary>
        public bool FindWholeWords {
            get {
                return CheckBoxWholeWord.IsChecked.Value;
            }
            set {
                CheckBoxWholeWord.IsChecked = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the ignore accents option checkbox is visible.
        /// </summary>
        public bool IgnoreAccentsCheckBoxIsVisible {
            get {
                return CheckBoxIgnoreAccents.Visibility == System.Windows.Visibility.Visible;
            }
            set {
                // Hidden rather than Collapsed keeps the row's space, so the dialog size does not
                // change when the option is toggled.
                CheckBoxIgnoreAccents.Visibility = value ?
                    System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Gets or sets the Find Options for whole words and ignore accents settings.
        /// </summary>
        public bool IgnoreAccents {
            get {
                return CheckBoxIgnoreAccents.IsChecked.Value;
            }
            set {
                CheckBoxIgnoreAccents.IsChecked = value;
            }
        }

        #endregion

        #region Event methods (private)

        /// <summary>
        /// Event handler fires when the "Find next" button is
        /// clicked, and gathers the search paramaters to fire
        /// the Find-Next-Match event.
        /// </summary>
        /// <param name="sender">standard delegate pattern parameter; unused</param>
        /// <param name="args">standard delegate pattern parameter; unused</param>
        private void ButtonFindNext_Click(object sender, RoutedEventArgs args) {
            // An empty search box does nothing: the dialog stays open and no event is raised.
            if (TextBoxTextToFind.Text.Length > 0) {
                // Characters rejected for searching are written back into the box, so the user
                // sees the exact text that was searched.
                string restext = StringHelpers.RemoveIllegalSearchCharacters(TextBoxTextToFind.Text);
                if (restext != TextBoxTextToFind.Text) {
                    TextBoxTextToFind.Text = restext;
                }

                // The dialog is hidden before the request is raised, so a handler can move focus
                // or show results in the owner window.
                Hide();

                if (FindTextRequest != null) {
                    FindTextEventArgs e = new FindTextEventArgs();
                    e.Text = TextBoxTextToFind.Text;
                    e.Options = GetOptions();

                    // The event carries the cleaned text together with the option flags read at
                    // the moment of the click.
                    FindTextRequest(this, e);
                }
            }
        }

        /// <summary>
        /// Gets the FindOptions
        /// </summary>
        private FindOptions GetOptions() {
            // Option flags are combined with bitwise OR, so both checkboxes can apply at once.
            FindOptions options = FindOptions.None;

            if (CheckBoxWholeWord.IsChecked.Value) {
                options |= FindOptions.MatchWholeWord;
            }

            if (CheckBoxIgnoreAccents.IsChecked.Value) {
                options |= FindOptions.IgnoreAccents;
            }

            return options;
        }

        /// <summary>
        /// Event handler fires when the control's window is closing.
        /// Nice to keep this UI control "always ready" for usage.
        /// </summary>
        /// <param name="sender">standard delegate pattern parameter; unused</param>
        /// <param name="args">standard delegate pattern parameter; unused</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // never close the window, just hide this thing permanently
            // for the purpose of the .NET Find-Next-Matching-Text operation,
            // we want to keep this window and its paramater inputs online at all times
            // after user-first-call-OnFindText

            if (this.IsVisible) {
                // Closing is cancelled only while the window is visible. This keeps the dialog and
                // its entries alive for later Find Next calls; a close while hidden, such as at
                // shutdown, goes through.
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// Event handler fires when this search-for-word UI window has gone into Acitvated mode.
        /// </summary>
        /// <param name="sender">standard delegate pattern parameter; unused</param>
        /// <param name="args">standard delegate pattern parameter; unused</param>
        private void Window_Activated(object sender, EventArgs e) {
            // Every activation puts the caret back in the search box.
            TextBoxTextToFind.Focus();
        }

        /// <summary>
        /// Event handler fires as the proto-search input text UI control
        /// is trying to gain keyboard focus.
        /// </summary>
        /// <param name="sender">standard delegate pattern parameter; unused</param>
        /// <param name="args">standard delegate pattern parameter; unused</param>
        private void TextBoxTextToFind_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            // select all of the text if this control is focused upon,
            // we want the user to be able to retype thier search string simply
            // by entering characters and not having to remove a pre-existing string.  ah, convenience for both parties.
            TextBoxTextToFind.SelectionStart = 0;
            // Selecting all on focus lets typing replace the previous search text.
            TextBoxTextToFind.SelectionLength = TextBoxTextToFind.Text.Length;
        }

        #endregion
    }

    /// <summary>
    /// Event argurment supplier for FindText.xaml control.
    /// </summary>
    public class FindTextEventArgs : EventArgs {
        /// <summary>
        /// Gets or sets the current tezt.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the Current find options.
        /// </summary>
        public FindOptions Options { get; set; }
    }
}
