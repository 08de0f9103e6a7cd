using System.Windows;
using System.Windows.Media;

namespace ConversationBase {
    /// <summary>
    /// Holds the font settings used to display text.
    /// </summary>
    public class FontData {
        /// <summary>
        /// Constructor; sets the default font settings.
        /// </summary>
        public FontData() {
            // These defaults apply until a caller sets the properties.
            Family = new FontFamily("Arial");
            Size = 10d;
            Weight = FontWeights.Normal;
            FontStyles = System.Windows.FontStyles.Normal;
        }

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        public FontFamily Family { get; set; }

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        public double Size { get; set; }

        /// <summary>
        /// Gets or sets the font weight.
        /// </summary>
        public FontWeight Weight { get; set; }

        /// <summary>
        /// Gets or sets the font style.
        /// </summary>
        public FontStyle FontStyles { get; set; }

        /// <summary>
        /// Gets the default font name list for flow documents.
        /// </summary>
        /// <returns>The font names, separated by commas.</returns>
        public static string GetDefaultFlowDocFontname() {
            // This is a comma-separated fallback list: WPF uses the first family that is
            // installed.
            return "Segoe UI, Tahoma, Global User Interface";
        }
    }
}
