/*
 * Drives a window that applies a bonus link to one order from a scan. A scanned value must pass
 * BonusLinkValidator before it goes to BarcodeScannedHelper together with the order. The window
 * closes only when that call reports success. An exception puts a failure message on the loading
 * screen and holds it for three seconds. GoToBackPopUp swaps in the action selector view for the
 * same order, passing along the stored services and error callback.
 */
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Views;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using System.Threading;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Models
{
	public class OrderMtsBonusModel : BaseModel
	{
		private readonly IOperationService _operationService;
		private readonly Guid _orderId;
		private readonly IViewManager _viewManager;
		private readonly Action<Exception> _onError;

		public OrderMtsBonusModel()
		{
		}

		public OrderMtsBonusModel(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
		{
			_operationService = operationService;
			_orderId = orderGuid;
			_viewManager = viewManager;
			_onError = onError;
		}

		public void GoToBackPopUp()
		{
			try
			{
				PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, _viewManager, _onError, _operationService));
			}
			catch (Exception ex)
			{
				Serilog.Log.Error(ex, ex.Message);
			}
		}

		public void ToOrder()
		{
			ViewModel.Window.Dispatcher.Invoke(() =>
			{
				ViewModel.Window.Close();
			});
		}

		public void OnBarcodeScanned(string value)
		{
			RunLoadingOperation(() =>
			{
				try
				{
					// A value that fails validation is ignored: no message is shown and the window
					// stays open.
					if (new BonusLinkValidator().Validate(value).IsValid)
					{
						if (BarcodeScannedHelper.OnBonusLinkScanned(value, PluginContext.Operations.GetOrderById(_orderId), _operationService))
						{
							ToOrder();
						}
					}
				}
				catch (Exception ex)
				{
					SetLoadingMessage(CultureHelper.GetCultureString("string_application_attempt_failed"));
					Serilog.Log.Error(ex, "An attempt to apply the MTS promotion ended with an error: {ErrorMessage}", ex.Message);
					// The sleep runs inside the loading operation, so the failure text stays on
					// screen for three seconds before it ends.
					Thread.Sleep(TimeSpan.FromSeconds(3));
				}
			});
		}
	}
}
