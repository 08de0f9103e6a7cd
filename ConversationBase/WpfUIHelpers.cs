using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using Byte = System.Byte;
using ComboBox = System.Windows.Controls.ComboBox;

namespace ConversationBase
{
    public class WpfUIHelpers
    {
        public static FontFamily GetFontFamily(string fontFamilyName)
        {
            foreach (FontFamily f in Fonts.SystemFontFamilies)
            {
                foreach (var val in f.FamilyNames)
                {
                    // The comparison is case-sensitive and ordinal, and it checks the family name
                    // in every language the font lists. It returns null when nothing matches.
                    if (val.Value.Equals(fontFamilyName))
                        return f;
                }
            }
            return null;
        }
        /// <summary>
        /// Pauses code and then uses Dispatcher.CurrentDispatcher.BeginInvoke to force a pending windows event to resolve.        
        /// </summary>
        public static void EncourageUiToUpdate(DispatcherPriority priority)
        {
            var frame = new DispatcherFrame();
            // PushFrame runs a nested message loop until every queued work item at the given
            // priority or higher has run.
            Dispatcher.CurrentDispatcher.BeginInvoke(priority,
                                                     new DispatcherOperationCallback(delegate(object parameter)
                                                     {
                                                         frame.Continue = false;
                                                         return null;
                                                     }), null);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Permits input entry of integer characters "1234567890" using the keyboard's main, numeric pad, and delete characters.                        
        /// </summary>        
        /// <param name="e">
        /// Use shouldBeSuppressed function like this:
        /// txtblock.PreviewKeyUp += delegate(object s, KeyEventArgs e) { shouldBeSuppressed = !WpfUIHelpers.IsValidKeyForIntegerFieldEntry(e); };
        /// Then,  use shouldBeSuppressed inside a txtblock.PreviewInput event:
        /// txtblock.PreviewInput += delegate(object s, TextCompositionEventArgs e) { e.Handled = shouldBeSuppressed; };
        /// </param>
        /// <returns>True if the key is a valid entry, false otherwise</returns>
        public static bool IsValidKeyForIntegerFieldEntry(KeyEventArgs e)
        {
            var key = e.Key;
            //// BackSpace, Tab, Delete
            //// numbers on main keyboard                
            //// Numpad numbers
            return ((key == Key.Back ||
                     key == Key.Tab ||
                     key == Key.Delete ||
                     (key >= Key.D0 && key <= Key.D9) ||
                     (key >= Key.NumPad0 && key <= Key.NumPad9)));
        }
        /// <summary>
        /// The normal method to make frozen SolidColorBrush is through xaml, 
        /// but if you set the color in code, use this method
        /// </summary>
        public static SolidColorBrush GetFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            // Freezing makes the brush immutable and usable from any thread, and WPF skips change
            // tracking for it.
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Same as color, except there is no opacity (Alpha)
        /// </summary>
        public static Color GetTransparentColor(Color color)
        {
            // Alpha 0 makes the colour fully transparent. The RGB values are kept so that
            // animating from it fades in the same hue.
            return Color.FromArgb(0, color.R, color.G, color.B);
        }

        public static Color GetOpaqueColor(Color color, Byte opacity)
        {
            // Despite the name, any alpha from 0 to 255 can be passed.
            return Color.FromArgb(opacity, color.R, color.G, color.B);
        }

        /// <summary>
        /// string must have the form (without brackets) #AARRGGBB            
        /// </summary>
        public static Color GetColor(string color)
        {
            // The length check only admits 8 or 9 characters. A 9-character value must already
            // start with '#', otherwise ConvertFromString throws FormatException.
            if (color.Length < 8 || color.Length > 9)
                throw new ArgumentException(
                    "The parameter must have one of these forms: #AARRGGBB or AARRGGBB, where AA is the Alpha channel and RR is Red, GG is Green and BB is blue.", "color");
             
            return (Color) ColorConverter.ConvertFromString(color.Length == 8 ? "#" + color : color);
        }

        public static void ReRenderGridContent(Grid MainGrid)
        {
            MainGrid.InvalidateVisual();
            var noOfVisuals = VisualTreeHelper.GetChildrenCount(MainGrid);
            for (var i = 0; i < noOfVisuals; i++)
            {
                var ui = VisualTreeHelper.GetChild(MainGrid, i) as UIElement;
                if (ui != null && ui.Visibility == Visibility.Visible)
                {
                    // Toggling Visibility forces each visible child through layout and render
                    // again. Children that are already hidden or collapsed are left alone.
                    ui.Visibility = Visibility.Hidden;
                    ui.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
