/*
 * Supplies one static WPF color for button foregrounds, built from RGB values.
 */
using System.Windows.Media;

namespace VoicesStyles1
{
    public class XamlConstants
    {
        #region Colors ----------------------------
        /// <summary>
        /// FromRgb yields a fully opaque color, with alpha 255.
        /// </summary>
        public static Color ButtonForegroundColor { get { return Color.FromRgb(0, 102, 207); } }
        #endregion ===================================
    }
}
