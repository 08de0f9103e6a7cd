/*
 * Lists the ways a spoken word can be highlighted, each value tagged with a display-name key for
 * the attached type converter.
 */
using System.ComponentModel;

namespace ConversationBase
{
    [TypeConverter(typeof(EnumLocaleBaseTypeConverter))]
    public enum SpokenWordHighlighting
    {
        /// <summary>
        /// Default is 0, so an uninitialized field of this type reads as Default rather than None.
        /// </summary>
        [EnumDisplayName("WordHighlightDefault")]
        Default = 0,

        [EnumDisplayName("WordHighlightLineAbove")]
        Overline = 1,

        [EnumDisplayName("WordHighlightBackground")]
        ColoredBackground = 2,

        [EnumDisplayName("WordHighlightColoredTextLineAbove")]
        OverlineWithColoredText = 3,

        [EnumDisplayName("WordHighlightColoredText")]
        ColoredText = 4,

        [EnumDisplayName("WordHighlightLineBelow")]
        Baseline = 5,

        [EnumDisplayName("WordHighlightDotAbove")]
        DotOver = 6,

        [EnumDisplayName("WordHighlightDotBelow")]
        DotUnder = 7,

        /// <summary>
        /// Values run 0 to 8 without gaps, so any integer outside that range casts to no named
        /// member.
        /// </summary>
        [EnumDisplayName("WordHighlightNone")]
        None = 8

    }

}
