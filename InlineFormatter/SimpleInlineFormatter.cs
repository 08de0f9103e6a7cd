/*
 * Turns lightly marked-up strings into WPF Inline lists. '&' splits lines, '|' and '#' toggle bold
 * and italics, '~' inserts a bullet, and '@text=target^' inside plain text becomes a hyperlink.
 * GetFormattedText walks the characters once, routing each into one of four TextAccumulator
 * buffers, and flushes a buffer into inlines whenever a marker changes the formatting. Plain text
 * that contains '@' is handed to ParseHyperlinkInstructions, which registers each link in the
 * shared static UrlHelp table before building the Hyperlink. When DelegateFormatting is set, bold
 * and italic runs are first offered to CustomInlineRequested subscribers, with built-in Bold and
 * Italic elements as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;

namespace InlineFormatter
{
    public class SimpleInlineFormatter
    {
        /// <summary>
        /// CreatePendingInline turns None into an unstyled Run, but no accumulator in
        /// GetFormattedText uses it.
        /// </summary>
        public enum InlineFormatType { None, PlainText, Bold, Italicize, BulletPoint }
        public const double DefaultBulletPointFontSize = 9.0;
        /// <summary>
        /// Tag value put on LineBreaks that come from an empty '&amp;'-separated segment, so
        /// consumers can tell a paragraph break from an ordinary line break.
        /// </summary>
        public const string ConvertToParagraph = "ConvertToParagraph";

        private const char _startHyperlink = '@';
        /// <summary>
        /// A link target that starts with this character is stored without it and marked
        /// IsInternal.
        /// </summary>
        public const char _internalHyperlinkTargetFlag = '[';

        /// <summary>
        /// Static, so every formatter call raises the same subscriber list; it is raised with a
        /// null sender and only while DelegateFormatting is true.
        /// </summary>
        public static event EventHandler<InlineFormatterInlineRequestedArgs> CustomInlineRequested;

        /// <summary>
        /// Shared registry of every parsed link; if it is still null on first use, it is created
        /// with the default base address and debug mode off.
        /// </summary>
        public static URLHelper UrlHelp { get; set; }

        /// <summary>
        /// When true, bold and italic text is offered to CustomInlineRequested first, and the
        /// style's FontSize setter is read so it can be passed along.
        /// </summary>
        public static bool DelegateFormatting { get; set; }


        /// <summary>
        /// Builds a fresh helper rooted at the fixed external base address; it is not stored, so
        /// callers assign it to UrlHelp themselves.
        /// </summary>
        public static URLHelper GetUrlHelp(bool debugMode = false)
        {
            return new URLHelper { BaseAddressForExternalLocations = "https://formatter-links.example", DebugMode = debugMode};
        }

        /// <summary>
        /// Each '&amp;'-separated segment is formatted on its own. For 'a&amp;&amp;b' the result is
        /// Run a, LineBreak, a ConvertToParagraph-tagged LineBreak, Run b: the empty middle segment
        /// yields the tagged break, and no break follows the last segment.
        /// </summary>
        public static List<Inline> GetFormattedTextWithLineBreaks(string text, Style baseStyle, RequestNavigateEventHandler hyperlinkMethod = null)
        {
            List<Inline> inlineList = new List<Inline>();

            try
            {
                string[] strings = text.Split(new[] { "&" }, StringSplitOptions.None);

                for (int i = 0; i < strings.Length; i++)
                {
                    string s = strings[i];
                    // An empty segment adds only the tagged break, never an extra plain one, so a
                    // leading or trailing '&' produces a tagged break at that end.
                    if (s.Equals(string.Empty))
                    {
                        inlineList.Add(new LineBreak { Tag = ConvertToParagraph });
                    }
                    else
                    {
                        inlineList.AddRange(GetFormattedText(s, baseStyle, hyperlinkMethod));
                        if (i < strings.Length - 1) { inlineList.Add(new LineBreak()); }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception raised while formatting is shown to the user instead of
                // propagating. This includes the ArgumentException from URLHelper when a link key
                // is reused with a different internal flag.
                MessageBox.Show("Error formatting this line: " + text + Environment.NewLine
                                + e.Message + Environment.NewLine + e.StackTrace,
                                "Text formatting error", MessageBoxButton.OK, MessageBoxImage.Warning);

                // The raw text, markers included, is appended after whatever inlines were already
                // built before the failure; the list is not cleared.
                inlineList.Add(new Run { Text = text, Style = baseStyle });
            }

            return inlineList;
        }

        /// <summary>
        /// Formatting state is local to each call, so a '|' or '#' left open at the end of one
        /// segment does not carry into the next. Its text is still flushed as bold or italic by the
        /// final flush.
        /// </summary>
        public static List<Inline> GetFormattedText(string text, Style baseStyle, RequestNavigateEventHandler hyperlinkMethod = null)
        {
            bool isBold = false;
            bool isItalics = false;

            TextAccumulator plainAccumulator = new TextAccumulator(InlineFormatType.PlainText, '\0');
            TextAccumulator boldAccumulator = new TextAccumulator(InlineFormatType.Bold, '|');
            TextAccumulator italicsAccumulator = new TextAccumulator(InlineFormatType.Italicize, '#');
            TextAccumulator bulletPointAccumulator = new TextAccumulator(InlineFormatType.BulletPoint, '~');

            List<TextAccumulator> accumulators = new List<TextAccumulator>
                { plainAccumulator, boldAccumulator, italicsAccumulator, bulletPointAccumulator };

            List<Inline> returnList = new List<Inline>();

            // Fast path: without any marker the whole string becomes one Run, skipping the
            // accumulators and the link parser.
            if (!text.Contains('~') && !text.Contains('|') && !text.Contains('#') && !text.Contains(_startHyperlink))
            {
                returnList.Add(new Run { Text = text, Style = baseStyle});
                return returnList;
            }

            // For 'a|b|c' the walk yields Run a when bold opens, Bold(b) when it closes, and Run c
            // from the final flush.
            foreach (char c in text)
            {
                List<Inline> newInlines;

                if (c == '~')
                {
                    // A bullet first flushes pending text so that text lands before the bullet.
                    // The bullet accumulator's own text is never filled, so the second call yields
                    // just the bullet glyph.
                    newInlines = CreatePendingInline(accumulators, baseStyle, hyperlinkMethod);
                    if (newInlines != null) { returnList.AddRange(newInlines); }
                    returnList.AddRange(CreatePendingInline(FindTextAccumulator(accumulators, InlineFormatType.BulletPoint), baseStyle));
                }
                else if (c == '|')
                {
                    // Closing flushes only the bold buffer; opening flushes whatever earlier text
                    // is pending so it keeps its previous formatting.
                    if (isBold)
                    {
                        isBold = false;
                        returnList.AddRange(CreatePendingInline(FindTextAccumulator(accumulators, InlineFormatType.Bold), baseStyle));
                    }
                    else
                    {
                        isBold = true;
                        newInlines = CreatePendingInline(accumulators, baseStyle, hyperlinkMethod);
                        if (newInlines != null) { returnList.AddRange(newInlines); }
                    }
                }
                else if (c == '#')
                {
                    // Same toggle scheme as bold, applied to the italic buffer.
                    if (isItalics)
                    {
                        isItalics = false;
                        returnList.AddRange(CreatePendingInline(FindTextAccumulator(accumulators, InlineFormatType.Italicize), baseStyle));
                    }
                    else
                    {
                        isItalics = true;
                        newInlines = CreatePendingInline(accumulators, baseStyle, hyperlinkMethod);
                        if (newInlines != null) { returnList.AddRange(newInlines); }
                    }
                }
                else
                {
                    IncrementTextAccumulators(c, accumulators, isBold, isItalics);
                }
            }

            // Add any remaining text.
            var remainingInlines = CreatePendingInline(accumulators, baseStyle, hyperlinkMethod);
            if (remainingInlines != null)
            {
                returnList.AddRange(remainingInlines);
            }

            return returnList;
        }

        /// <summary>
        /// Bold takes precedence: while both flags are set, characters go to the bold buffer. For
        /// example, '|x#y|' yields Bold(x) and Bold(y) with no italic applied.
        /// </summary>
        private static void IncrementTextAccumulators(char c, List<TextAccumulator> accumulators, bool isBold, bool isItalics)
        {
            if (isBold)
            {
                FindTextAccumulator(accumulators, InlineFormatType.Bold).Text += c;
                return;
            }

            if (isItalics)
            {
                FindTextAccumulator(accumulators, InlineFormatType.Italicize).Text += c;
                return;
            }

            FindTextAccumulator(accumulators, InlineFormatType.PlainText).Text += c;
        }

        /// <summary>
        /// Text buffer for one format. Text starts null and is reset to empty after each flush.
        /// </summary>
        private class TextAccumulator
        {
            public TextAccumulator(InlineFormatType formatType, char delimiter)
            {
                FormatType = formatType;
                Delimiter = delimiter;
            }

            public string Text { get; set; }
            public InlineFormatType FormatType { get; private set; }
            private char Delimiter { get; set; }
            public void Clear() { Text = string.Empty; }
        }
        
        /// <summary>
        /// Linear lookup by format type that returns null if the type is absent; GetFormattedText
        /// registers plain, bold, italic and bullet buffers.
        /// </summary>
        private static TextAccumulator FindTextAccumulator(List<TextAccumulator> accumulators, InlineFormatType type)
        {
            foreach (TextAccumulator a in accumulators)
            {
                if (a.FormatType == type)
                    return a;
            }

            return null;
        }

        /// <summary>
        /// Flushes just the first non-empty buffer in list order (plain, bold, italics, bullet) and
        /// returns null when all are empty, which callers check before AddRange.
        /// </summary>
        private static List<Inline> CreatePendingInline(List<TextAccumulator> accumulators, Style baseStyle, RequestNavigateEventHandler hyperlinkMethod = null)
        {
            for (int index = 0; index < accumulators.Count; index++)
            {
                if (!string.IsNullOrEmpty(accumulators[index].Text))
                {
                    List<Inline> returnInlines = CreatePendingInline(accumulators[index], baseStyle, hyperlinkMethod);
                    accumulators[index].Text = string.Empty;
                    return returnInlines;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns one buffer into inlines and clears it. Unlike the list overload, it builds an
        /// element even when Text is empty, and the bullet case ignores Text.
        /// </summary>
        private static List<Inline> CreatePendingInline(TextAccumulator accumulator, Style baseStyle, RequestNavigateEventHandler hyperlinkMethod = null)
        {
            Inline returnInline;

            // Fallback size passed to subscribers when DelegateFormatting is set but the style has
            // no FontSize setter.
            double initialFontSize = 13.0;

            // If the subscriber doesn't say in its arguments that it defers to the StyleSheet,
            // we need to determine the "base" font size from the Style resource supplied.
            if (DelegateFormatting)
            {
                // Only setters declared directly on baseStyle are scanned, and the first FontSize
                // setter wins; baseStyle must be non-null on this path.
                foreach (SetterBase s in baseStyle.Setters)
                {
                    if (s is Setter setter && setter.Property.Name.Equals("FontSize"))
                    {
                        initialFontSize = Convert.ToDouble(setter.Value);
                        break;
                    }
                }
            }

            switch (accumulator.FormatType)
            {
                case InlineFormatType.None :
                    returnInline = new Run(accumulator.Text);
                    break;
                case InlineFormatType.PlainText :
                    // Plain text holding '@' is split into runs and hyperlinks instead of becoming
                    // a single Run.
                    if (accumulator.Text.Contains(_startHyperlink))
                    {
                        List<Inline> linkInlines = ParseHyperlinkInstructions(accumulator.Text, baseStyle, hyperlinkMethod);
                        accumulator.Clear();
                        return linkInlines;
                    }
                    
                    returnInline = new Run(accumulator.Text) { Style = baseStyle };
                    break;
                case InlineFormatType.Bold :

                    if (DelegateFormatting)
                    {
                        // A null result from the subscriber, including when it defers or none is
                        // attached, falls through to the built-in Bold.
                        returnInline = GetInlineFromSubscriber(InlineFormatType.Bold, accumulator.Text, initialFontSize);
                        if (returnInline != null) { break; }
                    }
                    
                    returnInline = new Bold(new Run(accumulator.Text) { Style = baseStyle });
                    break;
                case InlineFormatType.Italicize :
                    if (DelegateFormatting)
                    {
                        returnInline = GetInlineFromSubscriber(InlineFormatType.Italicize, accumulator.Text, initialFontSize);
                        if (returnInline != null) { break; }
                    }

                    // The built-in italic nests Italic over Bold over a Run with OpenType weight
                    // 625, so default italic text is also heavier than the base style.
                    returnInline = new Italic(new Bold(new Run(accumulator.Text) { Style = baseStyle, FontWeight = FontWeight.FromOpenTypeWeight(625) }));

                    break;
                case InlineFormatType.BulletPoint:
                    // Every bullet uses the fixed default size, regardless of the style or the
                    // font size read above.
                    returnInline = GetDefaultBulletPoint(DefaultBulletPointFontSize);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("accumulator", "CreatePendindInline");
            }

            accumulator.Clear();
            return new List<Inline> { returnInline };

        }

        /// <summary>
        /// All subscribers share one args object, so when several are attached, the values left by
        /// the last one are what count.
        /// </summary>
        private static Inline GetInlineFromSubscriber(InlineFormatType inlineType, string text, double fontSize)
        {
            if (CustomInlineRequested != null)
            {
                InlineFormatterInlineRequestedArgs args = new InlineFormatterInlineRequestedArgs();
                args.InlineType = inlineType;
                args.Text = text;
                args.FontSize = fontSize;
                CustomInlineRequested(null, args);

                // SuppliedInline is returned as-is, so a subscriber that neither defers nor
                // supplies an inline also yields null and triggers the fallback.
                if (!args.RequesterDefersToSource)
                {
                    return args.SuppliedInline;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a one-character Run in the Wingdings font; the size defaults to
        /// DefaultBulletPointFontSize.
        /// </summary>
        public static Run GetDefaultBulletPoint(double fontSize = DefaultBulletPointFontSize)
        {
            return new Run("l") { FontFamily = new FontFamily("Wingdings"), FontSize = fontSize};
        }

        /// <summary>
        /// Registers tag as an internal target after removing a leading '[', and returns a
        /// hyperlink to it. IsInternal is set whether or not the flag was present, and registration
        /// throws if the same key already exists as external.
        /// </summary>
        public static Hyperlink GetRegisteredInternalHyperlink(string text, string tag, Style baseStyle,
            RequestNavigateEventHandler hyperlinkMethod = null)
        {
            if (UrlHelp == null) { UrlHelp = SimpleInlineFormatter.GetUrlHelp(false); }

            URLTranslator u = UrlHelp.GetWebURL(tag);

            if (tag.StartsWith(string.Empty + _internalHyperlinkTargetFlag))
            {
                tag = tag.Substring(1);
            }
            
            u = UrlHelp.GetWebURL(tag);
            u.IsInternal = true;
            u.Text = text;
            UrlHelp[tag] = u;
            return GetTextHyperlink(text, u, baseStyle, hyperlinkMethod);
        }

        public static List<Inline> ParseHyperlinkInstructions(string text, Style baseStyle, RequestNavigateEventHandler hyperlinkMethod = null)
        {
            List<Inline> returnInlines = new List<Inline>();

            string linkPrefixText = string.Empty;
            string linkText = string.Empty;
            string linkUrl = string.Empty;

            bool readingLinkText = false;
            bool readingLinkURL = false;

            if (UrlHelp == null) { UrlHelp = SimpleInlineFormatter.GetUrlHelp(false); }

            foreach (char c in text)
            {
                if (readingLinkText)
                {
                    if (c == '=')
                    {
                        readingLinkText = false;
                        readingLinkURL = true;
                    }
                    else
                    {
                        linkText += c;
                    }
                    continue;
                }

                if (readingLinkURL)
                {
                    if (c == '^')
                    {
                        readingLinkURL = false;
                        // The target is resolved against UrlHelp's base address. When it is
                        // internal, it is resolved again without the flag character, and the
                        // registry entry is keyed by that stripped name.
                        URLTranslator u = UrlHelp.GetWebURL(linkUrl);

                        if (linkUrl.StartsWith(string.Empty + _internalHyperlinkTargetFlag))
                        {
                            linkUrl = linkUrl.Substring(1);
                            u = UrlHelp.GetWebURL(linkUrl);
                            u.IsInternal = true;
                        }

                        u.Text = linkText;
                        UrlHelp[linkUrl] = u;
                        returnInlines.Add(GetTextHyperlink(linkText, u, baseStyle, hyperlinkMethod));
                        linkText = string.Empty;
                        linkUrl = string.Empty;
                    }
                    else
                    {
                        linkUrl += c;
                    }

                    continue;
                }

                // Text gathered so far becomes its own Run, which is empty when '@' starts the
                // string or directly follows a link.
                if (c == _startHyperlink)
                {
                    returnInlines.Add(new Run { Text = linkPrefixText, Style = baseStyle});
                    linkPrefixText = string.Empty;
                    readingLinkText = true;
                    continue;
                }

                linkPrefixText += c;
            }

            // An '@' without a complete link definition after it (an e-mail address) stays as text.
            if (readingLinkText || readingLinkURL) { linkPrefixText += _startHyperlink + linkText + (readingLinkURL ? "=" + linkUrl : string.Empty); }
            // Trailing text after the last link is kept as a final Run; an empty remainder adds
            // nothing.
            if (linkPrefixText.Length > 0) { returnInlines.Add(new Run { Text = linkPrefixText, Style = baseStyle }); }
            return returnInlines;
        }

        /// <summary>
        /// The inner Run carries the base style plus a blue foreground. NavigateUri comes from the
        /// resolved address, TargetName comes from the registry key, and hyperlinkMethod, if given,
        /// handles RequestNavigate.
        /// </summary>
        private static Hyperlink GetTextHyperlink(string hyperlinkText, URLTranslator url, Style style, RequestNavigateEventHandler hyperlinkMethod)
        {
            Hyperlink h = new Hyperlink(new Run(hyperlinkText) { Style = style, Foreground = Brushes.Blue})
            {
                NavigateUri = new Uri(url.URL),
                TargetName = url.Key
            };

            if (hyperlinkMethod != null)
            {
                h.RequestNavigate += hyperlinkMethod;
            }

            return h;
        }
    }
}
