/*
 * Builds and caches WPF Styles for Inline text: one for each SpokenWordHighlighting value and one
 * for each CustomFlowDocStyle value, plus frozen background brushes for the custom kinds. All
 * state is static. The static constructor builds both dictionaries, and changing BackgroundColor
 * or ForegroundColor rebuilds them so the colored styles pick up the new color. Callers fetch
 * finished styles by key through GetStyle and GetCustomStyle. A rebuild stores new Style objects,
 * so a style fetched earlier keeps its old colors.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ConversationBase
{
    public class WordFormHighlightStyles
    {
        #region Fields

        /// <summary>
        /// Keyed by every SpokenWordHighlighting value and refilled on each rebuild; values with no
        /// visual effect map to an empty Style.
        /// </summary>
        private static Dictionary<SpokenWordHighlighting, Style> _styles;
        /// <summary>
        /// One style per CustomFlowDocStyle value, also refilled on each rebuild.
        /// </summary>
        private static Dictionary<CustomFlowDocStyle, Style> _customStyles;
        /// <summary>
        /// Created on first request and then reused across rebuilds, so custom styles built at
        /// different times share the same brush objects.
        /// </summary>
        private static SolidColorBrush _idiomCustomStyleBrush;
        private static SolidColorBrush _foundTextCustomStyleBrush;
        private static SolidColorBrush _foundGrammarCustomStyleBrush;
        /// <summary>
        /// Both colors hold default(Color), fully transparent black, until the static constructor's
        /// setters run.
        /// </summary>
        private static Color _backgroundColor;
        private static Color _foregroundColor;

        #endregion

        #region Construction

        static WordFormHighlightStyles()
        {
            // The first build runs while both colors are still default, so its ColoredBackground
            // and colored-text styles are transparent. The two setters below each rebuild again,
            // ending with LightCyan and Red.
            UpdateStyles();
            // LightCyan differs from the default color, so this setter's change check passes and
            // the rebuild runs.
            BackgroundColor = Colors.LightCyan;
            ForegroundColor = Colors.Red;
        }
        #endregion

        #region Properties & Indexers

        public static Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                // Assigning the current color again is a no-op; a new color rebuilds every style
                // in both dictionaries.
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    UpdateStyles();
                }
            }
        }
        public static Color ForegroundColor
        {
            get { return _foregroundColor; }
            set
            {                
                // Unlike BackgroundColor, this setter rebuilds even when the value is unchanged.
                _foregroundColor = value;
                UpdateStyles();
            }
        }

        #endregion

        #region Methods

        public static SolidColorBrush GetCustomColorBrush(CustomFlowDocStyle customStyle)
        {
            // Stock Yellow and Bisque are returned directly; the other three kinds get a custom
            // opaque color, frozen on first request and cached in its field.
            switch (customStyle)
            {
                case CustomFlowDocStyle.RepeatedPhrase:
                    return Brushes.Yellow;
                case CustomFlowDocStyle.NonStandardUsage:
                    return Brushes.Bisque;
                // Frozen brushes are read-only, so one instance can be shared by every style that
                // uses it.
                case CustomFlowDocStyle.IdiomaticPhrase:
                    if (_idiomCustomStyleBrush == null)
                        _idiomCustomStyleBrush = WpfUIHelpers.GetFrozenBrush(Color.FromArgb(255, 153, 223, 195));
                    return _idiomCustomStyleBrush;
                case CustomFlowDocStyle.TextFoundInSearch:
                    if (_foundTextCustomStyleBrush == null)
                        _foundTextCustomStyleBrush = WpfUIHelpers.GetFrozenBrush(Color.FromArgb(255, 255, 187, 187));
                    return _foundTextCustomStyleBrush;
                case CustomFlowDocStyle.GrammarFoundInSearch:
                    if (_foundGrammarCustomStyleBrush == null)
                        _foundGrammarCustomStyleBrush = WpfUIHelpers.GetFrozenBrush(Color.FromArgb(255, 204, 187, 204));
                    return _foundGrammarCustomStyleBrush;
            }
            // Reached only for values not named in CustomFlowDocStyle, e.g. an integer cast to the
            // enum.
            throw new ArgumentOutOfRangeException("customStyle");
        }
        /// <summary>
        /// Gets the FlowDocument style that
        /// </summary>
        /// <param name="customStyle">The ConversationClasslibrary style to analog</param>
        /// <returns>The style that causes the text in a flow doc to have the style of the given custom style</returns>
        public static Style GetCustomStyle(CustomFlowDocStyle customStyle)
        {
            // Each defined value has an entry, so only an undefined value makes the lookup throw
            // KeyNotFoundException.
            return _customStyles[customStyle];
        }

        /// <summary>
        /// Gets the FlowDocument style that
        /// </summary>
        /// <param name="highlightType">The ConversationClasslibrary style to analog</param>        
        /// <returns>The style that causes the text in a flow doc to have the style of the given highlight type</returns>
        public static Style GetStyle(SpokenWordHighlighting highlightType)
        {
            // Returns the style from the latest rebuild; a value outside SpokenWordHighlighting
            // has no entry and throws.
            return _styles[highlightType];
        }

        private static void UpdateStyles()
        {
            // Clearing instead of replacing keeps the same dictionary instances, so only their
            // Style entries change between rebuilds.
            if (_styles == null)
                _styles = new Dictionary<SpokenWordHighlighting, Style>();
            else
                _styles.Clear();

            // Enum.GetValues yields every defined member. A member without a case below reaches
            // the default branch and throws, which during the first build fails the type's static
            // initialization.
            foreach (SpokenWordHighlighting highlightType in Enum.GetValues(typeof(SpokenWordHighlighting)))
            {
                // Targeting Inline lets the style apply to Runs and Spans in a FlowDocument.
                var style = new Style(typeof(Inline));
                Setter setter;
                switch (highlightType)
                {
                    // Default always uses a fixed LightCyan background and ignores
                    // BackgroundColor.
                    case SpokenWordHighlighting.Default:
                        setter = new Setter
                                     {
                                         Property = TextElement.BackgroundProperty,
                                         Value = WpfUIHelpers.GetFrozenBrush(Colors.LightCyan)
                                     };
                        style.Setters.Add(setter);
                        break;
                    case SpokenWordHighlighting.Overline:
                        setter = new Setter
                        {
                            Property = Inline.TextDecorationsProperty,
                            Value = TextDecorations.OverLine
                        };
                        style.Setters.Add(setter);
                        break;
                    // Reads BackgroundColor at build time, so a later color change only takes
                    // effect through a rebuild.
                    case SpokenWordHighlighting.ColoredBackground:
                        setter = new Setter
                                     {
                                         Property = TextElement.BackgroundProperty,
                                         Value = WpfUIHelpers.GetFrozenBrush(BackgroundColor)
                                     };
                        style.Setters.Add(setter);
                        break;
                    // Two setters: text in ForegroundColor plus an overline.
                    case SpokenWordHighlighting.OverlineWithColoredText:
                        setter = new Setter
                        {
                            Property = TextElement.ForegroundProperty,
                            Value = WpfUIHelpers.GetFrozenBrush(ForegroundColor)
                        };
                        style.Setters.Add(setter);
                        setter = new Setter
                                     {
                                         Property = Inline.TextDecorationsProperty,
                                         Value = TextDecorations.OverLine
                                     };
                        style.Setters.Add(setter);
                        break;
                    // Reads ForegroundColor at build time, like the overline variant above.
                    case SpokenWordHighlighting.ColoredText:
                        setter = new Setter
                                     {
                                         Property = TextElement.ForegroundProperty,
                                         Value = WpfUIHelpers.GetFrozenBrush(ForegroundColor)
                                     };
                        style.Setters.Add(setter);
                        break;
                    case SpokenWordHighlighting.Baseline:
                        setter = new Setter
                        {
                            Property = Inline.TextDecorationsProperty,
                            Value = TextDecorations.Baseline
                        };
                        style.Setters.Add(setter);
                        break;
                    // These values add no setters and get an empty Style, so applying it changes
                    // nothing.
                    case SpokenWordHighlighting.DotOver:                        
                    case SpokenWordHighlighting.DotUnder:
                    case SpokenWordHighlighting.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // Every defined value gets an entry, including the empty ones, so GetStyle
                // succeeds for each of them.
                _styles.Add(highlightType, style);
            }
            // Custom styles depend on neither color, yet they are rebuilt on every color change
            // too. Their brushes come from GetCustomColorBrush's cache, so the rebuilt styles
            // reuse the same brush objects.
            if (_customStyles == null)
                _customStyles = new Dictionary<CustomFlowDocStyle, Style>();
            else
                _customStyles.Clear();
            foreach (CustomFlowDocStyle customStyle in Enum.GetValues(typeof(CustomFlowDocStyle)))
            {
                var style = new Style(typeof(Inline));
                Setter setter;

                switch (customStyle)
                {
                    // RepeatedPhrase alone adds an underline on top of its background.
                    case CustomFlowDocStyle.RepeatedPhrase:
                        setter = new Setter
                                     {
                                         Property = Inline.TextDecorationsProperty,
                                         Value = TextDecorations.Underline
                                     };
                        style.Setters.Add(setter);
                        setter = new Setter
                                     {
                                         Property = TextElement.BackgroundProperty,
                                         Value = GetCustomColorBrush(CustomFlowDocStyle.RepeatedPhrase)
                                     };
                        style.Setters.Add(setter);
                        break;
                    case CustomFlowDocStyle.NonStandardUsage:
                        setter = new Setter
                                     {
                                         Property = TextElement.BackgroundProperty,
                                         Value = GetCustomColorBrush(CustomFlowDocStyle.NonStandardUsage)
                                     };
                        style.Setters.Add(setter);
                        break;
                    case CustomFlowDocStyle.IdiomaticPhrase:
                        setter = new Setter
                                     {
                                         Property = TextElement.BackgroundProperty,
                                         Value = GetCustomColorBrush(CustomFlowDocStyle.IdiomaticPhrase)
                                     };
                        style.Setters.Add(setter);
                        break;
                    case CustomFlowDocStyle.TextFoundInSearch:
                        setter = new Setter
                                     {
                                         Property = TextElement.BackgroundProperty,
                                         Value = GetCustomColorBrush(CustomFlowDocStyle.TextFoundInSearch)
                                     };
                        style.Setters.Add(setter);
                        break;
                    case CustomFlowDocStyle.GrammarFoundInSearch:
                        setter = new Setter
                                     {
                                         Property = TextElement.BackgroundProperty,
                                         Value = GetCustomColorBrush(CustomFlowDocStyle.GrammarFoundInSearch)
                                     };
                        style.Setters.Add(setter);
                        break;
                    default:
                        // Reached only for a CustomFlowDocStyle member not handled above, which
                        // would make the rebuild throw.
                        throw new ArgumentOutOfRangeException();
                }
                // Add would throw on a duplicate key, but the dictionary was cleared before this
                // loop.
                _customStyles.Add(customStyle, style);
            }            
        }
        #endregion
    }
}
