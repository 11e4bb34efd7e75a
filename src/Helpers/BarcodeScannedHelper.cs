/*
 * Routes a scanned value to one of four loyalty handlers by testing it against validators in a
 * fixed order: bonus link, phone, card number, then promocode, and the first match wins. Each
 * handler calls a remote client through PluginContext and stores the result on the order through
 * extension methods. When a plugin view is already open, the handler replaces it with a guest or
 * promocode view for the same order. A handler returns true when it applied the scan, and the
 * promocode check comes last because its validator takes the phone from the order's check-in data.
 */
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;
using System.Windows;

namespace Plugin.SailPlay.App.Helpers
{
	public static class BarcodeScannedHelper
	{
		#region Public - Method (Methods)

		/// <summary>
		/// Результат сканирования штрих кода
		/// </summary>
		public static bool OnBarcodeScanned(string barcode, IOrder order, Resto.Front.Api.IOperationService os, IViewManager vm)
		{
            // Line breaks are removed before any validator runs, so a value that ends in "\n" is
            // tested and looked up without it.
            barcode = barcode.Replace("\n", "");

			//Сделан чтобы вешать несколько обработчиков
			//Пример ссылка мтс но она выглядит на телефон а телефон выглядит как номер карты. 
			//Чтобы не конфликтовали было сделано так чтобы срабатывал по порядку
			if (new BonusLinkValidator().Validate(barcode).IsValid)
			{
				return OnBonusLinkScanned(barcode, order, os, vm);
			}
			if (new PhoneValidator().Validate(barcode).IsValid)
			{
				return OnPhoneCheckInScanned(barcode, order, os, vm);
			}
			if (new CardNumberValidator().Validate(barcode).IsValid)
			{
				return OnCardCheckInScanned(barcode, order, os, vm);
			}
			// The promocode validator is built with the phone from the order's check-in data, or
			// with null when no guest is checked in on this order.
			var promocodeValidator = new PromocodeValidator(order.GetCheckinData()?.UserPhone);
			if (promocodeValidator.Validate(barcode).IsValid)
			{
				return OnPromocodeScanned(barcode, order, os, vm);
			}

            // No validator accepted the value, so the scan is reported as not handled and the
            // order is left unchanged.
            return false;
        }

		#endregion Public - Method (Methods)

		#region Private - Methods

		/// <summary>
		/// Обработать сканирование бонусной ссылки
		/// </summary>
		public static bool OnBonusLinkScanned(string link, IOrder order, Resto.Front.Api.IOperationService os, IViewManager vm = null)
		{
			// When MTS Premium is turned off in the plugin config, the method returns false before
			// any request is made.
			if (!PluginContext.Config.EnabledMtsPremium)
			{
				return false;
			}

			// The link is reduced to a GUID before the status request. An unsuccessful response
			// skips the status update and all messages, and ends at the final return false.
			var premiumStatusResponce = PluginContext.PremiumClient.GetPremiumStatus(Clients.MtsPremium.Helpers.BonusLinkHelper.GetGuidFromLink(link));
			if (premiumStatusResponce.IsSuccessful)
			{
				// A successful response with no data counts as Failed, so the order still gets a
				// status and the not-applied message is shown.
				var premiumStatus = premiumStatusResponce.Data?.Status ?? Clients.MtsPremium.Enum.PremiumStatus.Failed;

				order.SetPremiumStatus(premiumStatus, os);

				if (premiumStatus == Clients.MtsPremium.Enum.PremiumStatus.Success)
				{
					// With no view manager (the parameter's default) the result goes to the host's
					// notification messages instead of a popup.
					if (vm == null)
					{
						PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_mts_bonus_applied"));
					}
					else
					{
						vm.ShowClosePopup("", CultureHelper.GetCultureString("string_mts_bonus_applied"));
					}
					return true;
				}
				else
				{
					if (vm == null)
					{
						PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_mts_bonus_not_applied"));
					}
					else
					{
						vm.ShowClosePopup("", CultureHelper.GetCultureString("string_mts_bonus_not_applied"));
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Обработать сканирование штрих-кода карты
		/// </summary>
		public static bool OnCardCheckInScanned(string barcode, IOrder order, Resto.Front.Api.IOperationService os, IViewManager vm)
		{
			// Looks up the guest by card number and keeps only the response body. A missing body
			// or a non-Ok status takes the error branch, and the message includes the scanned
			// number.
			var userCheckinInfo = PluginContext.UserClient.GetUserInfo(new System.Collections.Generic.KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.CardNumber, barcode)).Data;

			if (userCheckinInfo == null || userCheckinInfo.Status != Clients.SailPlay.Enums.ResponceStatus.Ok)
			{
				os.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_card_number_info"), barcode));
				return false;
			}
			else
			{
				// The parsed check-in data is stored on the order before the view switch, so the
				// guest view reads the new guest.
				order.SetCheckinData(Models.CheckinData.Parse(userCheckinInfo), os);

				// The guest info view replaces the current one only when a plugin view is already
				// open. Otherwise the order is updated without any UI change.
				if (PluginContext.ViewSession.CurrentView != null)
				{
					PluginContext.ViewSession.ShowView(() =>
					{
						return OrderGuestInfoView.Generator(order.Id, vm, null, os);
					});
				}

				return true;
			}
		}

		/// <summary>
		/// Обработать сканирование номера телефона 
		/// </summary>
		public static bool OnPhoneCheckInScanned(string barcode, IOrder order, Resto.Front.Api.IOperationService os, IViewManager vm)
		{
            // The plus sign is removed before the lookup, so "+79990001122" is sent as
            // "79990001122" and also appears that way in the error message.
            barcode = barcode.Replace("+", "");

            var userCheckinInfo = PluginContext.UserClient.GetUserInfo(new System.Collections.Generic.KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.PhoneNumber, barcode)).Data;

			if (userCheckinInfo == null || userCheckinInfo.Status != Clients.SailPlay.Enums.ResponceStatus.Ok)
			{
				os.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_phone_number_info"), barcode));
				return false;
			}
			else
			{
				order.SetCheckinData(Models.CheckinData.Parse(userCheckinInfo), os);

				if (PluginContext.ViewSession.CurrentView != null)
				{
					PluginContext.ViewSession.ShowView(() =>
					{
						return OrderGuestInfoView.Generator(order.Id, vm, null, os);
					});
				}

				return true;
			}
		}

		/// <summary>
		/// Обработать сканирование промо-кода
		/// </summary>
		public static bool OnPromocodeScanned(string barcode, IOrder order, Resto.Front.Api.IOperationService os, IViewManager vm)
		{
			// The promocode is stored on the order without checking it against the server, and the
			// method returns true in every case.
			order.SetPromocodeData(barcode, os);

			if (PluginContext.ViewSession.CurrentView != null)
			{
				// With no guest checked in, the promocode view opens. Otherwise the guest info
				// view opens.
				if (order.GetCheckinData() is null)
				{
					PluginContext.ViewSession.ShowView(() =>
					{
						return OrderPromocodeView.Generator(order.Id, vm, null, os);
					});
				}
				else
				{
					PluginContext.ViewSession.ShowView(() =>
					{
						return OrderGuestInfoView.Generator(order.Id, vm, null, os);
					});
				}
			}

			return true;
		}

		#endregion Private - Methods
	}
}
