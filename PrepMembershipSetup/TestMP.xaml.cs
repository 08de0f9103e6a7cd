using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;

using MembershipServicesClient;

namespace PrepMembershipSetup
{
    /// <summary>
    /// Interaction logic for TestMP.xaml
    /// </summary>
    public partial class TestMP : Window
    {
        /// <summary>
        /// Stays null until a video file is found and opened; the Yes and No handlers and closing
        /// the window close it, so playback ends with the dialog.
        /// </summary>
        private MediaPlayer _player;

        public TestMP()
        {
            InitializeComponent();
        }

        /// <summary>
        /// False by default, so a caller reading this after the window closed without Yes stays
        /// false.
        /// </summary>
        public bool VideoIsWorking { get; private set; }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Play the WMV file that appears at the bottom of the screen when the Apolinar Spanish view is active in Continuous Speech.
            try
            {
                // Find the location in the membership setup folder to the media players WMV file. There is a backup in case it doesn't get copied
                // over, but it won't be as large or clear as this one.
                string fileName = Path.Combine(MembershipHelpers.GetMembershipDownloaderFolderPath(), "ApolinarIntro75.wmv");
                if (!File.Exists(fileName))
                {
                    // If the file can't be found, try a fixed path that only something like visual studio would know (if running in debug mode).
                    fileName = @"C:\Apps\Development\VoicesData\Camtasia\Production\ApolinarIntro75\ApolinarIntro75.wmv";
                }

                // If the file still can't be found, notify the user that visualizing the media player cannot be tested.
                if (!File.Exists(fileName))
                {
                    MessageBox.Show("Unable to find the video file. Sorry, this test cannot be run.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Close();
                    return;
                }

                // Open is asynchronous; sizing and playback wait for MediaOpened because the
                // natural video size is only known once the media is opened.
                _player = new MediaPlayer();
                _player.MediaOpened += _player_MediaOpened;
                _player.Open(new Uri(fileName, UriKind.Absolute));
            }
            catch (Exception exc)
            {
                // This handler is async void, so an exception here cannot reach a caller; it is
                // reported to support instead of being rethrown.
                IxriRel.ExceptionUnpacker unpacked = new IxriRel.ExceptionUnpacker(exc);
                await MembershipHelpers.SendErrorMessageToSupport("TestMP: " + unpacked.Message, unpacked.StackTrace, true);
            }
        }

        private void _player_MediaOpened(object sender, EventArgs e)
        {
            // The video is drawn at no more than the grid's size, clipped to the natural size. For
            // a 1280x720 clip in a 584x361 grid, the drawing is 584x361.
            Rect rect = new Rect(0, 0, MainGrid.ActualWidth, MainGrid.ActualHeight);
            Rect source = new Rect(0, 0, _player.NaturalVideoWidth, _player.NaturalVideoHeight);
            rect.Intersect(source);

            DrawingBrush drawingBrush = new DrawingBrush(new VideoDrawing
            {
                Rect = new Rect(0, 0, rect.Width, rect.Height),
                Player = _player
            })
            {
                // With Stretch.None the video keeps its pixel size instead of being scaled to fill
                // the grid.
                Stretch = Stretch.None
            };

            MainGrid.Background = drawingBrush;

            _player.Volume = .9;
            _player.Play();
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            // Closing before dropping the reference stops playback and releases the media when the
            // dialog closes.
            _player?.Close();
            _player = null;

            VideoIsWorking = true;
            // DialogResult is true for both answers; the actual answer is carried by
            // VideoIsWorking.
            DialogResult = true;
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            _player?.Close();
            _player = null;

            VideoIsWorking = false;
            DialogResult = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            // The window's close button also ends playback.
            _player?.Close();
            base.OnClosed(e);
        }
    }
}
