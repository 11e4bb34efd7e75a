/*
 * Gathers keystrokes on a window into one string and hands it to a callback once the keys pause,
 * so a fast burst of keys arrives as a single value. The constructor hooks KeyDown and creates a
 * timer whose interval equals the pause length. Each key appends its text, records the time, and
 * starts the timer if it is stopped. Each tick switches to the window's dispatcher. Once the last
 * key is older than the pause, the tick stops the timer, passes on text of three or more
 * characters, and empties the buffer. Dispose unhooks the event and disposes the timer.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace Plugin.SailPlay.App.Wpf.Helpers
{
	public sealed class BarcodeScanner : IDisposable
	{
		/// <summary>
		/// Serves as both the timer interval and the quiet gap that ends a value. A tick that comes
		/// sooner than this after the last key leaves the timer running for another tick.
		/// </summary>
		readonly TimeSpan _delay = TimeSpan.FromMilliseconds(100);
		private readonly Timer _processBarcodeTimer;
		private readonly Action<string> _processBarcode;
		private readonly Window _view;
		/// <summary>
		/// Starts as null. The first += turns null into just the appended text, and the buffer is
		/// reset to empty after each finished pause.
		/// </summary>
		private string _barcode;
		private DateTime _lastKeystroke = DateTime.MinValue;

		public BarcodeScanner(Window view, Action<string> processBarcode)
		{
			_view = view;
			view.KeyDown += View_KeyDown;
			_processBarcode = processBarcode;
			_processBarcodeTimer = new Timer(_delay.TotalMilliseconds);
			_processBarcodeTimer.Elapsed += Elapsed;
		}

		private void Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer ticks on a pool thread; the buffer is read and passed on on the window's
			// thread, where the keys arrive.
			if (!_view.Dispatcher.CheckAccess())
			{
				// Invoke blocks the timer's pool thread until the re-entered call has finished on
				// the window's thread.
				_view.Dispatcher.Invoke(() => Elapsed(sender, e));
				return;
			}

			// Example: the timer starts at a key at 0 ms, and another key comes at 40 ms. The tick
			// at 100 ms sees a 60 ms gap and waits. The tick at 200 ms sees 160 ms and finishes
			// the value.
			if (DateTime.Now - _lastKeystroke > _delay)
			{
				try
				{
					// Stopping first means the next key starts a fresh cycle through View_KeyDown.
					_processBarcodeTimer.Stop();

					if (!string.IsNullOrWhiteSpace(_barcode))
					{
						// One- or two-character texts are dropped. The finally block still clears
						// them, so stray presses do not prefix the next value.
						if (_barcode.Length < 3)
						{
							return;
						}
						_processBarcode?.Invoke(_barcode);

						Serilog.Log.Information("Barcode scanned: {Barcode}", _barcode);
					}
				}
				finally
				{
					_barcode = string.Empty;
				}
			}
		}

		private void View_KeyDown(object sender, KeyEventArgs e)
		{
			// Keys without a mapping add an empty string, so keys such as Enter or Shift leave no
			// trace, and the rest is lowercased.
			_barcode += ConvertKeyToString(e.Key).ToLower();
			_lastKeystroke = DateTime.Now;
			// Only the first key of a burst starts the timer; later keys just move _lastKeystroke
			// forward.
			if (!_processBarcodeTimer.Enabled)
			{
				_processBarcodeTimer.Start();
			}
		}

		public void Dispose()
		{
			// After unhooking, later keys on the window no longer reach this instance or its
			// disposed timer.
			_view.KeyDown -= View_KeyDown;
			if (null != _processBarcodeTimer)
			{
				_processBarcodeTimer.Stop();
				_processBarcodeTimer.Dispose();
			}
		}

		/// <summary>
		/// Digit and letter keys go through KeyConverter's invariant string, the other listed keys
		/// map to fixed characters, and every other key maps to an empty string.
		/// </summary>
		public string ConvertKeyToString(Key key)
		{
			var keyConverter = new KeyConverter();

			switch (key)
			{
				case Key.Space: return " ";
				case Key.D0: return keyConverter.ConvertToInvariantString(key);
				case Key.D1: return keyConverter.ConvertToInvariantString(key);
				case Key.D2: return keyConverter.ConvertToInvariantString(key);
				case Key.D3: return keyConverter.ConvertToInvariantString(key);
				case Key.D4: return keyConverter.ConvertToInvariantString(key);
				case Key.D5: return keyConverter.ConvertToInvariantString(key);
				case Key.D6: return keyConverter.ConvertToInvariantString(key);
				case Key.D7: return keyConverter.ConvertToInvariantString(key);
				case Key.D8: return keyConverter.ConvertToInvariantString(key);
				case Key.D9: return keyConverter.ConvertToInvariantString(key);
				case Key.A: return keyConverter.ConvertToInvariantString(key);
				case Key.B: return keyConverter.ConvertToInvariantString(key);
				case Key.C: return keyConverter.ConvertToInvariantString(key);
				case Key.D: return keyConverter.ConvertToInvariantString(key);
				case Key.E: return keyConverter.ConvertToInvariantString(key);
				case Key.F: return keyConverter.ConvertToInvariantString(key);
				case Key.G: return keyConverter.ConvertToInvariantString(key);
				case Key.H: return keyConverter.ConvertToInvariantString(key);
				case Key.I: return keyConverter.ConvertToInvariantString(key);
				case Key.J: return keyConverter.ConvertToInvariantString(key);
				case Key.K: return keyConverter.ConvertToInvariantString(key);
				case Key.L: return keyConverter.ConvertToInvariantString(key);
				case Key.M: return keyConverter.ConvertToInvariantString(key);
				case Key.N: return keyConverter.ConvertToInvariantString(key);
				case Key.O: return keyConverter.ConvertToInvariantString(key);
				case Key.P: return keyConverter.ConvertToInvariantString(key);
				case Key.Q: return keyConverter.ConvertToInvariantString(key);
				case Key.R: return keyConverter.ConvertToInvariantString(key);
				case Key.S: return keyConverter.ConvertToInvariantString(key);
				case Key.T: return keyConverter.ConvertToInvariantString(key);
				case Key.U: return keyConverter.ConvertToInvariantString(key);
				case Key.V: return keyConverter.ConvertToInvariantString(key);
				case Key.W: return keyConverter.ConvertToInvariantString(key);
				case Key.X: return keyConverter.ConvertToInvariantString(key);
				case Key.Y: return keyConverter.ConvertToInvariantString(key);
				case Key.Z: return keyConverter.ConvertToInvariantString(key);
				case Key.Multiply: return "*";
				case Key.Add: return "+";
				case Key.Subtract: return "-";
				case Key.Decimal: return ".";
				case Key.Divide: return "/";
				case Key.Oem1: return ":";
				case Key.OemPlus: return "+";
				case Key.OemComma: return ",";
				case Key.OemMinus: return "-";
				case Key.OemPeriod: return ".";
				case Key.Oem2: return "/";
				case Key.Oem3: return "~";
				case Key.Oem4: return "(";
				case Key.Oem5: return "|";
				case Key.Oem6: return ")";
				case Key.Oem7: return @"""";
				case Key.Oem102: return @"\";
				default: return string.Empty;
			}
		}
	}
}
