using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Imaging = System.Windows.Interop.Imaging;

namespace MessageWindow
{
    /// <summary>
    /// Interaction logic for MessageBoxPlus.xaml
    /// </summary>
    public partial class MessageBoxPlus : Window
    {
        /// <summary>
        /// Chains to the string constructor with an empty message, which sets up the title and
        /// buttons, and then adds the inlines after that text.
        /// </summary>
        private MessageBoxPlus(IEnumerable<Inline> inlines, string title, IEnumerable<KeyValuePair<MessageBoxResult, string>> buttonCaptions) : this(string.Empty, title, buttonCaptions)
        {
            foreach (Inline i in inlines)
            {
                TextBlockMessage.Inlines.Add(i);
            }
        }

        private MessageBoxPlus(string message, string title, IEnumerable<KeyValuePair<MessageBoxResult, string>> buttonCaptions)
        {
            // Stays None if the window is closed without a button, and the Show methods map that
            // case to Cancel.
            Result = MessageBoxResult.None;

            InitializeComponent();

            Title = title;
            TextBlockMessage.Text = message;
            bool hasOkButton = false;
            bool hasYesNo = false;
            // The icon is Information when there is an OK button and no Yes or No button, Question
            // when there is a Yes or No button, and none otherwise.
            System.Drawing.Icon icon = null;

            // A key given twice shows one button with the last caption for it. An empty list shows
            // no buttons, so the window can only be closed from its frame.
            foreach (KeyValuePair<MessageBoxResult, string> item in buttonCaptions)
            {
                switch (item.Key)
                {
                    case MessageBoxResult.OK:
                        ButtonOk.Content = item.Value;
                        ButtonOk.Visibility = Visibility.Visible;
                        hasOkButton = true;
                        break;
                    case MessageBoxResult.Cancel:
                        ButtonCancel.Content = item.Value;
                        ButtonCancel.Visibility = Visibility.Visible;
                        break;
                    case MessageBoxResult.Yes:
                        ButtonYes.Content = item.Value;
                        ButtonYes.Visibility = Visibility.Visible;
                        hasYesNo = true;
                        break;
                    case MessageBoxResult.No:
                        ButtonNo.Content = item.Value;
                        ButtonNo.Visibility = Visibility.Visible;
                        hasYesNo = true;
                        break;
                    case MessageBoxResult.None:
                        break;
                    default:
                        break;
                }


                // Any Yes or No button overrides OK for the icon choice, whatever order the items
                // come in.
                if (hasYesNo)
                {
                    hasOkButton = false;
                }

                if (hasOkButton)
                {
                    icon = System.Drawing.SystemIcons.Information;
                }

                if (hasYesNo)
                {
                    icon = System.Drawing.SystemIcons.Question;
                }

                // Runs inside the loop, so the icon is converted again for each item; the result
                // is the same as doing it once at the end.
                if (icon != null)
                {
                    // Converts the GDI system icon into a WPF image source at its native size.
                    BitmapSource src = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    DialogIcon.Source = src;
                }
            }
        }

        /// <summary>
        /// Shows a message box
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <param name="title">The title caption of the message box</param>
        /// <param name="buttonCaptions">The buttons to show and their corresponding result</param>
        /// <param name="owner">The owning application window</param>
        /// <returns>The Result property will be populated with the button pressed</returns>
        public static MessageBoxResult Show(string message, string title, List<KeyValuePair<MessageBoxResult, string>> buttonCaptions, Window owner)
        {
            return Show(message, title, buttonCaptions, owner, null);
        }

        /// <summary>
        /// Shows a message box
        /// </summary>
        /// <param name="inlines">The message content to display</param>
        /// <param name="title">The title caption of the message box</param>
        /// <param name="buttonCaptions">The buttons to show and their corresponding result</param>
        /// <param name="owner">The owning application window</param>
        /// <returns>The Result property will be populated with the button pressed</returns>
        public static MessageBoxResult Show(List<Inline> inlines, string title, List<KeyValuePair<MessageBoxResult, string>> buttonCaptions, Window owner)
        {
            return Show(inlines, title, buttonCaptions, owner, null);
        }

        /// <summary>
        /// Shows a message box using a custom background color
        /// </summary>
        /// <param name="owner">The owning application window</param>
        /// <param name="message">The message to display</param>
        /// <param name="title">The title caption of the message box</param>
        /// <param name="buttonCaptions">The buttons to show and their corresponding result</param>
        /// <param name="background">The background color of the message box or null for the system color</param>
        /// <returns>The Result property will be populated with the button pressed</returns>
        public static MessageBoxResult Show(string message, string title, List<KeyValuePair<MessageBoxResult, string>> buttonCaptions, Window owner, Brush background)
        {
            // Owner is set even when null, and the startup location below then switches to centre
            // screen.
            var msgBox = new MessageBoxPlus(message, title, buttonCaptions)
            {
                Owner = owner
            };

            if (owner == null)
            {
                msgBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            if (background != null)
            {
                msgBox.Background = background;
            }

            // Cancel closes without setting DialogResult, so ShowDialog returns false and the
            // result is Cancel either way.
            if (msgBox.ShowDialog() == true)
            {
                return msgBox.Result;
            }
            // Closing from the title bar or with Alt+F4 also lands here as Cancel.
            return MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Shows a message box using a custom background color
        /// </summary>
        /// <param name="owner">The owning application window</param>
        /// <param name="inlines">The message content to display</param>
        /// <param name="title">The title caption of the message box</param>
        /// <param name="buttonCaptions">The buttons to show and their corresponding result</param>
        /// <param name="background">The background color of the message box or null for the system color</param>
        /// <returns>The Result property will be populated with the button pressed</returns>
        public static MessageBoxResult Show(List<Inline> inlines , string title, List<KeyValuePair<MessageBoxResult, string>> buttonCaptions, Window owner, Brush background)
        {
            var msgBox = new MessageBoxPlus(inlines, title, buttonCaptions)
            {
                Owner = owner
            };

            if (owner == null)
            {
                msgBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            if (background != null)
            {
                msgBox.Background = background;
            }

            if (msgBox.ShowDialog() == true)
            {
                return msgBox.Result;
            }
            return MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Sets/retrieves the key pressed on this message window
        /// </summary>
        internal MessageBoxResult Result { get; set; }

        #region DIRECT USER INPUT

        // ------------------------------------------------------------------
        // User clicks the yes button
        // ------------------------------------------------------------------
        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            // Setting DialogResult closes the dialog and makes ShowDialog return true, so Show
            // returns Result.
            DialogResult = true;
        }

        // ------------------------------------------------------------------
        // User clicks the no button
        // ------------------------------------------------------------------
        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            DialogResult = true;
        }

        // ------------------------------------------------------------------
        // User clicks the cancel button
        // ------------------------------------------------------------------
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Result is set for completeness, but Show ignores it on this path because
            // DialogResult stays unset.
            Result = MessageBoxResult.Cancel;
            this.Close();
        }

        // ------------------------------------------------------------------
        // User clicks the ok button
        // ------------------------------------------------------------------
        void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            DialogResult = true;
        }

        #endregion DIRECT USER INPUT
    }
}
