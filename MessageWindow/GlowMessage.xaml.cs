using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using IxriRel;

namespace MessageWindow
{
    /// <summary>
    /// Interaction logic for GlowMessage.xaml
    /// </summary>
    public partial class GlowMessage : UserControl
    {
        /// <summary>
        /// Bubbles, so an ancestor can learn that the fade has finished without holding a reference
        /// to this control.
        /// </summary>
        public static readonly RoutedEvent MessageHasFadedEvent = EventManager.RegisterRoutedEvent("MessageHasFaded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GlowMessage));

        private Popup _parentPopup;
        private LinearGradientBrush _brushGoldSienna;
        private SolidColorBrush _brushPink;
        private SolidColorBrush _brushBlue;
        private SolidColorBrush _brushRed;
        /// <summary>
        /// Size 11 selects the small glow style; the first line at 12 or more, or the second line
        /// above 12, selects the large style.
        /// </summary>
        private const double _defaultMessageFontSize = 11;
        private const double _defaultMessageTwoFontSize = 12;

        public GlowMessage()
        {
            InitializeComponent();
            // The last argument is a 0° angle, so the gradient runs horizontally from left to
            // right.
            _brushGoldSienna = new LinearGradientBrush(Colors.Gold, Colors.Sienna, 0);
            _brushBlue = new SolidColorBrush(Colors.Blue);
            _brushPink = new SolidColorBrush(Colors.MistyRose);
            _brushRed = new SolidColorBrush(Colors.Red);
            // Both sizes are read on each Show, so changes take effect on the next message.
            this.MessageFontSize = _defaultMessageFontSize;
            this.MessageTwoFontSize = _defaultMessageTwoFontSize;
        }

        // Provide CLR accessors for the event
        public event RoutedEventHandler MessageHasFaded
        {
            add { AddHandler(MessageHasFadedEvent, value); }
            remove { RemoveHandler(MessageHasFadedEvent, value); }
        }

        // This method raises the MessageHasFaded event
        void RaiseMessageHasFadedEvent()
        {
            var newEventArgs = new RoutedEventArgs(GlowMessage.MessageHasFadedEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// The font size of the first message line.
        /// </summary>
        public double MessageFontSize
        {
            get;
            set;
        }


        /// <summary>
        /// The font size of the second message line.
        /// </summary>
        public double MessageTwoFontSize
        {
            get;
            set;
        }

        /// <summary>
        /// Show the message for the specified duration, given a point where the messages
        /// upper-left corner is to appear
        /// </summary>
        /// <param name="message">The message to appear</param>
        /// <param name="parent">The popup that will host the window</param>
        /// <param name="offset">The horizontal and vertical offset of the message</param>
        /// <param name="duration">The amount of time to leave the message visible for</param>
        public void Show(string message, Popup parent, Point offset, Duration duration)
        {
            // A null second line is skipped, so only one run is shown.
            this.Show(message, null, parent, offset, duration, MessageColorPattern.Default);
        }

        /// <summary>
        /// Show the message for the specified duration, given a point where the messages
        /// upper-left corner is to appear
        /// </summary>
        /// <param name="message">The message to appear</param>
        /// <param name="parent">The popup that will host the window</param>
        /// <param name="offset">The horizontal and vertical offset of the message</param>
        /// <param name="duration">The amount of time to leave the message visible for</param>
        public void Show(string message, string message2, Popup parent, Point offset, Duration duration)
        {
            Show(message, message2, parent, offset, duration, MessageColorPattern.Default);

        }

        /// <summary>
        /// Show the message for the specified duration, given a point where the messages
        /// upper-left corner is to appear
        /// </summary>
        /// <param name="message">The message to appear</param>
        /// <param name="message2"></param>
        /// <param name="parent">The popup that will host the window</param>
        /// <param name="offset">The horizontal and vertical offset of the message</param>
        /// <param name="duration">The amount of time to leave the message visible for</param>
        /// <param name="colorPattern">The color pattern to use for the text of the message</param>
        public void Show(string message, string message2, Popup parent, Point offset, Duration duration, MessageColorPattern colorPattern)
        {
            _parentPopup = parent;
            // Default has no case, so a colour pattern from an earlier call stays on the text
            // block.
            switch (colorPattern)
            {
                case MessageColorPattern.GoldAndBlue:
                    SearchResultsPopupTextBlock.Background = _brushGoldSienna;
                    SearchResultsPopupTextBlock.Foreground = _brushBlue;
                    break;
                case MessageColorPattern.PinkAndRed:
                    SearchResultsPopupTextBlock.Background = _brushPink;
                    SearchResultsPopupTextBlock.Foreground = _brushRed;
                    break;
            }

            Style textStyle;
            // For example, sizes 11 and 12 keep the small style, 12 and 12 take the large style,
            // and 11 and 13 take the large style.
            if (this.MessageFontSize >= _defaultMessageTwoFontSize || this.MessageTwoFontSize > _defaultMessageTwoFontSize)
            {
                textStyle = GlowMessageGrid.FindResource("GlowStyleLarge") as Style;
            }
            else
            {
                textStyle = GlowMessageGrid.FindResource("GlowStyle") as Style;
            }

            if (textStyle != null)
            {
                SearchResultsPopupTextBlock.Style = textStyle;
            }

            // Clearing first stops text from an earlier call from building up.
            SearchResultsPopupTextBlock.Inlines.Clear();
            SearchResultsPopupTextBlock.Inlines.Add(new Run(message) { FontSize = this.MessageFontSize });
            if (!String.IsNullOrEmpty(message2))
            {
                // The second line always draws in black, whatever colour pattern is chosen, and
                // starts on a new line.
                var run2 = new Run(Environment.NewLine + message2) { Foreground = System.Windows.Media.Brushes.Black, FontSize = this.MessageTwoFontSize };
                SearchResultsPopupTextBlock.Inlines.Add(run2);
            }

            // StaysOpen is false, so a click outside the popup also closes it before the fade
            // ends.
            _parentPopup.IsOpen = true;
            _parentPopup.StaysOpen = false;

            parent.HorizontalOffset = offset.X;
            parent.VerticalOffset = offset.Y;

            try
            {
                var opacityAnim = new DoubleAnimation(1, 0, duration);
                opacityAnim.Completed += (sender, d) =>
                {
                    parent.IsOpen = false;
                    RaiseMessageHasFadedEvent();
                };
                // The fade goes from opacity 1 to 0 over the whole duration, so the message starts
                // fading at once instead of holding. The popup itself is animated, and it is closed
                // once the fade completes.
                parent.BeginAnimation(OpacityProperty, opacityAnim);
            }
            catch (Exception ex)
            {
                ConversationLogger.LogError(ex);
            }
        }


        /// <summary>
        /// Works like Show but fades this control in place, with no popup. Its Opacity is left at
        /// the animation's end value, so only the next animation, which starts at 1, makes it
        /// visible again.
        /// </summary>
        public void ShowAsUserControl(string message, string message2, Duration duration, MessageColorPattern colorPattern)
        {
            switch (colorPattern)
            {
                case MessageColorPattern.GoldAndBlue:
                    SearchResultsPopupTextBlock.Background = _brushGoldSienna;
                    SearchResultsPopupTextBlock.Foreground = _brushBlue;
                    break;
                case MessageColorPattern.PinkAndRed:
                    SearchResultsPopupTextBlock.Background = _brushPink;
                    SearchResultsPopupTextBlock.Foreground = _brushRed;
                    break;
            }


            Style textStyle;
            if (this.MessageFontSize >= _defaultMessageTwoFontSize || this.MessageTwoFontSize > _defaultMessageTwoFontSize)
            {
                textStyle = GlowMessageGrid.FindResource("GlowStyleLarge") as Style;
            }
            else
            {
                textStyle = GlowMessageGrid.FindResource("GlowStyle") as Style;
            }

            if (textStyle != null)
            {
                SearchResultsPopupTextBlock.Style = textStyle;
            }

            SearchResultsPopupTextBlock.Inlines.Clear();
            SearchResultsPopupTextBlock.Inlines.Add(new Run(message) { FontSize = this.MessageFontSize });
            if (!String.IsNullOrEmpty(message2))
            {
                var run2 = new Run(Environment.NewLine + message2) { Foreground = System.Windows.Media.Brushes.Black, FontSize = this.MessageTwoFontSize };
                SearchResultsPopupTextBlock.Inlines.Add(run2);
            }

            try
            {
                var opacityAnim = new DoubleAnimation(1, 0, duration);
                opacityAnim.Completed += (sender, d) =>
                {
                    RaiseMessageHasFadedEvent();
                };
                this.BeginAnimation(OpacityProperty, opacityAnim);
            }
            catch (Exception ex)
            {
                ConversationLogger.LogError(ex);
            }
        }

        /// <summary>
        /// Closes the popup kept by the last Show; does nothing when no popup was given.
        /// </summary>
        private void SearchResultsPopupFadeStoryboard_Completed(object sender, EventArgs e)
        {
            //Don't do anything if the parent popup is null
            if (_parentPopup != null)
            {
                _parentPopup.IsOpen = false;
            }
        }
    }
}
