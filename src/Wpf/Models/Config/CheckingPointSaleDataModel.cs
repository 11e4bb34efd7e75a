/*
 * Backs a dialog that shows one address. The constructor sets the address inside
 * RunLoadingOperation, and Address notifies only when the value differs. Cancel and Apply close
 * the hosting window on its dispatcher with DialogResult false or true, which ShowDialog hands
 * back to the code that opened it.
 */
using Plugin.SailPlay.App.Wpf.Base;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
	public class CheckingPointSaleDataModel : BaseModel
	{
		private string _address;

		public string Address
		{
			get => _address;
			set
			{
				if (_address != value)
				{
					_address = value;
					OnPropertyChanged(nameof(Address));
				}
			}
		}

		public CheckingPointSaleDataModel(string address)
		{
			RunLoadingOperation(() =>
			{
				Address = address;
			});
		}

		internal void Cancel()
		{
			ViewModel.Window.Dispatcher.Invoke(() =>
			{
				ViewModel.Window.DialogResult = false;
				ViewModel.Window.Close();
			});
		}

		internal void Apply()
		{
			ViewModel.Window.Dispatcher.Invoke(() =>
			{
				ViewModel.Window.DialogResult = true;
				ViewModel.Window.Close();
			});
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
