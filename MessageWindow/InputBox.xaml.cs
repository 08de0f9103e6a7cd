/*
 * A modal prompt that shows a caption and a text box and, after OK, exposes the typed text through
 * InputValue. The shorter constructors pass a null default input and, where not given, a null
 * owner to the four-argument one.
 */
using System.Windows;
using System.Windows.Input;

namespace MessageWindow
{
    /// <summary>
    /// Interaction logic for InputBox.xaml
    /// </summary>
    public partial class InputBox
    {
        public InputBox(string caption, string defaultInput, Window owner, string title)
        {
            // With no owner the dialog centers on screen; otherwise it is owned by the given
            // window.
            if (owner == null)
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            else
                Owner = owner;

            InitializeComponent();

            Caption.Text = caption;

            if (string.IsNullOrEmpty(title))
            {
                // A null title also ends up empty here.
                Title = string.Empty;
            }
            else
            {
                Title = title;
            }

            if (!string.IsNullOrEmpty(defaultInput))
            {
                TextBoxInput.Text = defaultInput;
            }
            TextBoxInput.Focus();
        }

        public InputBox(string caption, string title)
            : this(caption, null, null, title)
        {
        }

        public InputBox(string caption, Window owner, string title)
            : this(caption, null, owner, title)
        {
        }

        /// <summary>
        /// Stays null unless OK is pressed, so Cancel or closing the window leaves it unset.
        /// </summary>
        public string InputValue
        {
            get;
            private set;
        }

        // Handle Cancel button click.
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        // Handle OK button click.
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            InputValue = TextBoxInput.Text;
            DialogResult = true;
        }

        private void TextBoxInput_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Puts the caret after the text, e.g. default "abc" gives position 3.
            TextBoxInput.SelectionStart = TextBoxInput.Text.Length;
        }
    }
}
