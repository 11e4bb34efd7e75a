/*
 * Turns a promocode status into a brush for binding, with one ARGB hex constant for each of the
 * four known statuses. Each call parses the matching constant into a new brush through
 * BrushConverter. A status outside the switch falls back to the Default constant, and converting
 * back is not supported.
 */
using Plugin.SailPlay.App.Helpers;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Plugin.SailPlay.App.Wpf.Converters
{
	public class PromocodeStatusToBrush : IValueConverter
	{
		private const string PromocodeAppliedColor = "#FF89D782";
		private const string PromocodeNotAvailableColor = "#FFEDE990";
		private const string PromocodeNotFoundColor = "#FFD78282";
		private const string PromocodeDefaultColor = "#FFFFFFFF";

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a boxed PromocodeStatus: the cast throws on null or on any other
			// type instead of reaching the default branch.
			switch ((PromocodeHelper.PromocodeStatus)value)
			{
				case PromocodeHelper.PromocodeStatus.Applied: return new BrushConverter().ConvertFromString(PromocodeAppliedColor);
				case PromocodeHelper.PromocodeStatus.NotFound: return new BrushConverter().ConvertFromString(PromocodeNotFoundColor);
				case PromocodeHelper.PromocodeStatus.NotAvailable: return new BrushConverter().ConvertFromString(PromocodeNotAvailableColor);
				case PromocodeHelper.PromocodeStatus.Default: return new BrushConverter().ConvertFromString(PromocodeDefaultColor);
				default: return new BrushConverter().ConvertFromString(PromocodeDefaultColor);
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
