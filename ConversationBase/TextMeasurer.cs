/*
 * Measures text as a typeface renders it, by summing per-glyph advance widths or reading an
 * advance height from the typeface's glyph data, scaled by a font size. The constructor must
 * obtain a GlyphTypeface, then derives the line height and the width of one space at the default
 * size. The overloads without a size argument use that default size.
 */
using System;
using System.Windows.Media;

namespace ConversationBase
{
    /// <summary>
    /// Class to facilitate the measurment of text as rendered.
    /// This is important for font sizing and layout
    /// </summary>
    public class TextMeasurer
    {
        #region Fields
        private Typeface _typeface;
        private GlyphTypeface _glyphTypeface;

        #endregion

        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>        
        public TextMeasurer(Typeface typeface, double defaultFontSize)
        {
            _typeface = typeface;
            // Every measurement reads _glyphTypeface, so construction fails outright instead of
            // leaving it null.
            if (!_typeface.TryGetGlyphTypeface(out _glyphTypeface))
                throw new InvalidOperationException("No glyphtypeface found");

            // LineSpacing is a multiple of the em size, so scaling by the font size gives the line
            // height; e.g. 1.2 × 16 gives 19.2.
            LineHeight = typeface.FontFamily.LineSpacing * defaultFontSize;
            DefaultFontSize = defaultFontSize;
            // Must follow the DefaultFontSize assignment, because GetWidth(string) reads it; like
            // every GetWidth result, the space width is rounded up.
            SpaceWidth = GetWidth(" ");
        }
        #endregion

        #region Properties
        public double DefaultFontSize { get; private set; }
        public double SpaceWidth { get; private set; }

        #endregion

        #region Methods
        public double GetHeight()
        {
            return GetHeight(DefaultFontSize);
        }

        public double GetHeight(double fontSize)
        {
            // All chars will have the same height, pick a char
            ushort glyphIndex = _glyphTypeface.CharacterToGlyphMap['A'];
            // Advance heights are fractions of the em size, so multiplying by fontSize gives units
            // at that size; a font with no glyph for 'A' fails the lookup above.
            return _glyphTypeface.AdvanceHeights[glyphIndex] * fontSize;
        }

        public double GetWidth(string text)
        {
            return GetWidth(text, DefaultFontSize);
        }

        /// <summary>
        /// Gets the minimum height of the text line            
        /// </summary>
        public double LineHeight { get; set; }

        public double GetWidth(string text, double fontSize)
        {
            var glyphIndices = new ushort[text.Length];
            var widths = new double[text.Length];

            double totalWidth = 0;
            for (int n = 0; n < text.Length; n++)
            {
                // Each char is looked up on its own, so a character the font has no glyph for
                // fails here, and a surrogate pair is looked up as two chars.
                ushort glyphIndex = _glyphTypeface.CharacterToGlyphMap[text[n]];
                glyphIndices[n] = glyphIndex;

                // Advance widths are fractions of the em size; e.g. 0.5 at fontSize 12 adds 6.
                double width = _glyphTypeface.AdvanceWidths[glyphIndex] * fontSize;
                widths[n] = width;
                totalWidth += width;
            }

            // Rounding the sum up gives a whole number that never undercuts the text, e.g. 17.2
            // becomes 18; an empty string gives 0.
            return Math.Ceiling(totalWidth);
        }
        #endregion
    }
}
