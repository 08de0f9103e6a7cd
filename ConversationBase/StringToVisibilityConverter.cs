using System;
using System.Globalization;
using System.Windows;


namespace ConversationBase
{
    /// <summary>
    /// Converts a string to a visibility: Collapsed when it is null or empty, otherwise Visible.
    /// </summary>
	public class StringToVisibilityConverter : System.Windows.Data.IValueConverter
	{
		#region IValueConverter Members
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			if ( value == null )
			{
				return Visibility.Collapsed;
			}
			// Any object whose ToString is non-empty counts as visible.
			return string.IsNullOrEmpty( value.ToString() ) ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// One-way converter only.
			throw new NotImplementedException( "The ConvertBack method for EmptyStringIsEnabledConverter is not implemented." );
		}
		#endregion
	}
}
