using System.Windows;
using System.Windows.Controls;

namespace MessageWindow
{
    /// <summary>
    /// Numbered color choices for message windows; Default is zero.
    /// Default leaves the text block's current brushes as they are; it does not reset them.
    /// </summary>
    public enum MessageColorPattern
    {
        Default = 0,
        GoldAndBlue = 1,
        PinkAndRed = 2,
    }
}
