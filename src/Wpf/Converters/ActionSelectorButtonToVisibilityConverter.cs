/*
 * Shows an element only when the bound ActionSelectorButton equals the Button set on the
 * converter, and Not flips every outcome. A null value counts as a non-match, so it is Collapsed,
 * or Visible with Not. A value of any other type gives UnsetValue, and converting back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using static Plugin.SailPlay.App.Wpf.ViewModels.ActionSelectorViewModel;

namespace Plugin.SailPlay.App.Wpf.Converters
{
	public class ActionSelectorButtonToVisibilityConverter : IValueConverter
	{
		public ActionSelectorButton Button { get; set; }
		public bool Not { get; set; }


		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is null)
			{
				return Not ? Visibility.Visible : Visibility.Collapsed;
			}

			if (value is ActionSelectorButton button)
			{
				if (Button == button)
				{
					return Not ? Visibility.Collapsed : Visibility.Visible;
				}

				return Not ? Visibility.Visible : Visibility.Collapsed;
			}

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
