/*
 * Holds character formatting and renders it as a run of formatting tags built by
 * TextParserHelpers.MakeTag.
 */
using System;

namespace IxriRel
{
    public class FontInformation
    {
        #region Constructor

        public FontInformation()
        {
            this.FontSize = 0;
            this.Hyperlink = string.Empty;
        }

        #endregion

        #region Properties

        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public string Hyperlink { get; set; }

        public double FontSize { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Tags come in the fixed order bold, italic, underline, size, hyperlink. Size is written
        /// only above 1, so the default 0 emits nothing. Bold with size 12 yields the "b" tag then
        /// the "f:12" tag, and the size text follows the current culture.
        /// </summary>
        public override string ToString()
        {
            return (this.Bold == true ? GetFormatTag("b") : string.Empty)
                + (this.Italic == true ? GetFormatTag("i") : string.Empty)
                + (this.Underline == true ? GetFormatTag("u") : string.Empty)
                + (this.FontSize > 1 ? GetFormatTag("f:" + this.FontSize.ToString()) : string.Empty)
                + (!string.IsNullOrEmpty(this.Hyperlink) ? GetFormatTag("h:" + this.Hyperlink) : string.Empty);
        }

        /// <summary>
        /// Accepts only b, i or u in either case; size and hyperlink codes return false, and a null
        /// code throws at ToUpper.
        /// </summary>
        public static bool IsValidFormattingCode(string code)
        {
            var uc = code.ToUpper();

            switch (uc)
            {
                case "B": 
                case "I":
                case "U":
                    return true;
                default:
                    return false;
            }
        }

        private static string GetFormatTag(string format)
        {
            return TextParserHelpers.MakeTag(format, TextTagType.Formatting);
        }

        #endregion
    }
}
