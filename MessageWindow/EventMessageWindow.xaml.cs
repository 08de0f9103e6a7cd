using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace MessageWindow
{
    /// <summary>
    /// Interaction logic for EventMessageWindow.xaml
    /// </summary>
    public partial class EventMessageWindow
    {
        /// <summary>
        /// Replaced on every Show call; only the current timer's Tick handler stays subscribed.
        /// </summary>
        private DispatcherTimer _closeTimer;
        private Popup           _parentPopup;

        public EventMessageWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Show the message for the specified duration, given a point where the messages upper-left
        ///     corner is to appear
        /// </summary>
        /// <param name="message">The message to appear</param>
        /// <param name="parent">The popup that will host the window</param>
        /// <param name="offset">The horizontal and vertical offset of the message</param>
        /// <param name="duration">The amount of time to leave the message visible for</param>
        public void Show(string message, Popup parent, Point offset, Duration duration)
        {
            // A call while a message is still showing stops the earlier timer, so its tick cannot
            // start a fade over the new message.
            if (_closeTimer != null && _closeTimer.IsEnabled)
            {
                _closeTimer.Stop();
                _closeTimer.Tick -= closeTimer_Tick;
            }

            Visibility = Visibility.Visible;
            Message.Content = message;
            _parentPopup = parent;
            // The popup is opened before the width is computed below, so the label has been placed
            // in the popup's visual tree by then.
            _parentPopup.IsOpen = true;
            _parentPopup.StaysOpen = false;
            _parentPopup.HorizontalOffset = offset.X;
            _parentPopup.VerticalOffset = offset.Y;
            // Width is the label's width, measured now for the new text, plus the rectangle's left
            // and right margins, e.g. 120 + 4 + 4 = 128.
            Message.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Width = Message.DesiredSize.Width - Message.Margin.Left - Message.Margin.Right + BackgroundRectangle.Margin.Left + BackgroundRectangle.Margin.Right;

            //Hide the message in the specified amount of time
            _closeTimer = new DispatcherTimer {Interval = duration.TimeSpan};
            _closeTimer.Tick += closeTimer_Tick;
            _closeTimer.Start();
        }

        private delegate void VoidDelegate();

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            // Stops on the first tick so the fade starts once per Show, not once per interval.
            Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(() =>
                {
                    var story = (Storyboard)FindResource("FadeAway");
                    // The storyboard comes from the control's resources and is looked up on each
                    // tick; the handler is taken off first so it is added only once.
                    story.Completed -= story_Completed;
                    story.Completed += story_Completed;
                    BeginStoryboard(story);
                }));
        }

        private void story_Completed(object sender, EventArgs e)
        {
            // A running timer belongs to a message shown since this fade began; it stays.
            if (_closeTimer.IsEnabled) return;
            // FillBehavior="Stop" in the XAML puts Opacity back to 1 when the fade ends, so the
            // control is hidden here to keep it from reappearing.
            Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(Hide));
            // The timer is already stopped, so removing the handler only drops this subscription.
            _closeTimer.Tick -= closeTimer_Tick;
        }

        /// <summary>
        /// Hides the window
        /// </summary>
        private void Hide()
        {
            Visibility = Visibility.Hidden;

            //Don't do anything if the parent popup is null
            if (_parentPopup != null)
            {
                _parentPopup.IsOpen = false;
            }
        }
    }
}
