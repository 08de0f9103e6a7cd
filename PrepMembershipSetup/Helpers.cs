using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PrepMembershipSetup
{
    /// <summary>
    /// Loads the pictures that are built into the program as resources.
    /// </summary>
    internal static class Helpers
    {
        /// <summary>
        /// The start of a pack URI to a resource of this program, such as Images/ONE.png.
        /// </summary>
        public const string UriPackString = "pack://application:,,,/";

        public static Image GetImage(double width, string uri)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(uri);
            bitmap.EndInit();
            bitmap.Freeze();
            return new Image { Source = bitmap, Width = width };
        }
    }
}
