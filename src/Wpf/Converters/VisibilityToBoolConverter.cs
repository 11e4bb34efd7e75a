/*
 * Converts between Visibility and bool in either direction. Convert normally reads a Visibility
 * and gives a bool, and Inverted swaps the two directions. Not negates the bool side through XOR,
 * so Visible with Not set gives false. Hidden and Collapsed both count as not visible, a false
 * result maps to Collapsed, and input of the wrong type gives UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Plugin.SailPlay.App.Wpf.Converters
{
	public class VisibilityToBoolConverter : IValueConverter
	{
		public bool Inverted { get; set; }
		public bool Not { get; set; }

		private object VisibilityToBool(object value)
		{
			if (value is Visibility visibility)
			{
				return visibility == Visibility.Visible ^ Not;
			}

			return DependencyProperty.UnsetValue;
		}

		private object BoolToVisibility(object value)
		{
			if (value is bool boolean)
			{
				return boolean ^ Not ? Visibility.Visible : Visibility.Collapsed;
			}

			return DependencyProperty.UnsetValue;
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !Inverted
				? VisibilityToBool(value)
				: BoolToVisibility(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !Inverted
				? BoolToVisibility(value)
				: VisibilityToBool(value);

		}
	}
}
