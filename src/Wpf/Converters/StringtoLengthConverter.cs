using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Plugin.SailPlay.App.Wpf.Converters
{
	public class StringtoLengthConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var str = value as string;
			// Counts only non-whitespace characters, so "AB C" gives 3; a null or non-string value
			// gives 0.
			return str?.Where(i => !char.IsWhiteSpace(i)).Count() ?? 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return string.Empty;
		}
	}
}
