/*
 * Maps a bound string to Visibility: blank or whitespace-only text is Visible and other text
 * Collapsed, with Not swapping them through XOR. Any non-string value, null included, gives
 * UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Plugin.SailPlay.App.Wpf.Converters
{
	public class EmptyStringToVisibilityConverter : IValueConverter
	{
		public bool Not { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is string text)
			{
				return string.IsNullOrWhiteSpace(text) ^ Not ? Visibility.Visible : Visibility.Collapsed;
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
