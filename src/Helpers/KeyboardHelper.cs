/*
 * Shows the host's on-screen keyboard over a plugin window by minimizing the window while the
 * keyboard is open and maximizing it afterwards. It returns initialText when there is no view
 * manager or the keyboard returns null, and an empty string when the call throws.
 */
using Resto.Front.Api.UI;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Plugin.SailPlay.App.Helpers
{
	internal static class KeyboardHelper
	{
		#region Public - methods
		public static string ShowKeyboard(IViewManager viewManager, Window window, string title, string initialText, int maxLength = 1000)
		{
			try
			{
				if (viewManager == null)
				{
					return initialText;
				}

				window.Dispatcher.Invoke(() => window.WindowState = WindowState.Minimized);
				return viewManager.ShowKeyboard(title, initialText, false, maxLength, false, false) ?? initialText;
			}
			catch (Exception)
			{
				return string.Empty;
			}
			finally
			{
				// The finally block also runs on the early return for a null view manager, so the
				// window is maximized even when no keyboard was shown.
				window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);
				// A second maximize runs 0.1 second later from a pool thread, marshalled back
				// through the window's dispatcher.
				Task.Run(() =>
				{
					Thread.Sleep(TimeSpan.FromSeconds(0.1));
					window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);
				});
			}
		}
		#endregion Public - methods
	}
}
