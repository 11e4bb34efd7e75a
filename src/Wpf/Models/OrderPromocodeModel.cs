/*
 * Manages entering, checking, applying and removing a promocode on one order. The constructor
 * loads any code already stored on the order and marks it activated when it is not blank. Typed
 * input reaches Promocode, whose setter treats a newline as a request to activate.
 * PromocodeActivate checks the code, passing the checkin phone when there is one, and stores it on
 * the order only when the status is Applied. Setting IsPromocodeActivated to false clears the
 * order's stored promocode data, while PromocodeStatus and PromocodeTitle feed the view.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Views;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using System.Linq;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Models
{
	internal class OrderPromocodeModel : BaseModel
	{
		private readonly IOperationService _operationService;
		private readonly Guid _orderId;
		private readonly IViewManager _viewManager;
		private readonly Action<Exception> _onError;
		private string _promocode = string.Empty;
		private bool _isPromocodeActivated;
		private bool _clear;
		private string _promocodeTitle;
		private PromocodeHelper.PromocodeStatus _promocodeStatus;


		public PromocodeHelper.PromocodeStatus PromocodeStatus
		{
			get => _promocodeStatus;
			set
			{
				_promocodeStatus = value;
				OnPropertyChanged(nameof(PromocodeStatus));
			}
		}

		public string PromocodeTitle
		{
			get => _promocodeTitle;
			set
			{
				_promocodeTitle = value;
				OnPropertyChanged(nameof(PromocodeTitle));
			}
		}

		public string Promocode
		{
			get => _promocode;
			set
			{
				// This branch runs on the first assignment after a newline-triggered activation.
				// It deactivates the code, which also clears it on the order, and strips the old
				// code out of the new text. Example: "ABC" followed by "ABCX" leaves "X".
				if (_clear)
				{
					IsPromocodeActivated = false;

					if (_promocode?.Length > 0)
					{
						_promocode = (value ?? string.Empty).Replace(_promocode, string.Empty);
					}
					else
					{
						_promocode = value;
					}

					_clear = false;
				}
				else
				{
					// Text containing a newline is not stored; it triggers activation and arms
					// _clear for the next assignment.
					if ((value ?? string.Empty).Contains("\n"))
					{
						_clear = true;
						PromocodeActivate();
					}
					else
					{
						_promocode = value;
					}
				}
				OnPropertyChanged(nameof(Promocode));
			}
		}

		public bool IsPromocodeActivated
		{
			get => _isPromocodeActivated;
			set
			{
				if (_isPromocodeActivated != value)
				{
					_isPromocodeActivated = value;
					OnPropertyChanged(nameof(IsPromocodeActivated));
				}

				// Setting false clears the order's data and resets the title even when the flag
				// was already false. This happens in the constructor for an order that has no
				// code.
				var order = PluginContext.Operations.GetOrderById(_orderId);

				if (!_isPromocodeActivated)
				{
					order.ClearPromocodeData(_operationService);
					PromocodeTitle = CultureHelper.GetCultureString("string_promocode");
				}
			}
		}

		public OrderPromocodeModel()
		{
		}

		public OrderPromocodeModel(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
		{
			_operationService = operationService;
			_orderId = orderGuid;
			_viewManager = viewManager;
			_onError = onError;
			PromocodeTitle = CultureHelper.GetCultureString("string_promocode");
			var order = PluginContext.Operations.GetOrderById(orderGuid);
			Promocode = order.GetPromocodeData();
			IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
			PromocodeStatus = IsPromocodeActivated ? PromocodeHelper.CheckPromocode(Promocode) : PromocodeHelper.PromocodeStatus.Default;

		}

		public void ShowPromocodeKeyboard()
		{
			try
			{
				Promocode = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_promo_code"), Promocode, 12);
			}
			catch (Exception ex)
			{
				Serilog.Log.Error(ex, ex.Message);
			}
		}

		public void PromocodeActivate()
		{
			RunLoadingOperation(() =>
			{
				var order = PluginContext.Operations.GetOrderById(_orderId);
				if (!IsPromocodeActivated)
				{
					var promocodePhone = order.GetCheckinData()?.UserPhone;
					// A blank checkin phone is passed to the check as null.
					promocodePhone = string.IsNullOrWhiteSpace(promocodePhone) ? null : promocodePhone;
					SetLoadingMessage(
					CultureHelper.GetCultureString("string_request_for_information_by_promo_code"));
					PromocodeStatus = PromocodeHelper.CheckPromocode(Promocode, promocodePhone);

					if (PromocodeStatus == PromocodeHelper.PromocodeStatus.Applied)
					{
						SetLoadingMessage(CultureHelper.GetCultureString("string_application_of_promo_code"));
						order.SetPromocodeData(Promocode, _operationService);
						PromocodeTitle = CultureHelper.GetCultureString("string_promocode_applied");
					}
					else
					{
						// Any status other than Applied leaves the code inactive. The status stays
						// set so the view can show it.
						return;
					}
				}
				// Works as a toggle: on an active code this turns it off, which clears the order's
				// data through the setter. PromocodeStatus is left as it was.
				IsPromocodeActivated = !IsPromocodeActivated;
			});
		}

		/// <summary>
		/// Goes through the setter, so right after a newline activation this also deactivates the
		/// code.
		/// </summary>
		public void ClearingInput()
		{
			Promocode = string.Empty;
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
					var order = PluginContext.Operations.GetOrderById(_orderId);
					BarcodeScannedHelper.OnBarcodeScanned(value, order, _operationService, _viewManager);
				}
				catch (Exception ex)
				{
					// Failures are only logged; the window stays open with no message.
					Serilog.Log.Error(ex, "An attempt to process the scanned value failed with an error: {ErrorMessage}", ex.Message);
				}
			});
		}


		public void RemovePromocode()
		{
			// The status returns to Default only when a code was active, and the setter clears the
			// order's data.
			if (IsPromocodeActivated)
			{
				IsPromocodeActivated = false;
				PromocodeStatus = PromocodeHelper.PromocodeStatus.Default;
			}

			Promocode = string.Empty;
		}

	}
}
