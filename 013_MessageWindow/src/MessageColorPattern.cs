using System.Windows;
using System.Windows.Controls;

namespace MessageWindow
{
    /// <summary>
    /// Numbered color choices for message windows; Default is zero.
    /// </summary>
    public enum MessageColorPattern
    {
        Default = 0,
        GoldAndBlue = 1,
        PinkAndRed = 2,
    }
}
