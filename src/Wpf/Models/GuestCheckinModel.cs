/*
 * Collects one guest identifier for an order, either a phone number or a card number, and checks
 * the guest in with it. The two inputs exclude each other: a change to one disables the other
 * until a keyboard entry comes back blank or ClearingInputs resets both. On construction, checkin
 * data already on the order prefills the matching field. GoToUserInfo queries the user service by
 * phone if one is set, otherwise by card. It stores the parsed reply on the order as checkin data
 * and opens the guest info view. Scanned barcodes are routed into one field by validators.
 */
using System;
using System.Collections.Generic;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;

namespace Plugin.SailPlay.App.Wpf.Models
{
    internal class GuestCheckinModel : BaseModel
    {
        private Guid _orderId;
        private readonly Action<Exception> _onError;
        private readonly IOperationService _operationService;
        public IViewManager ViewManager { get; private set; }
        /// <summary>
        /// Both identifiers start as empty strings, not null, because the setters call Equals on
        /// the current value.
        /// </summary>
        private string _phone = string.Empty;
        private string _cardNumber = string.Empty;
        private bool _isPhoneEnabled = true;
        private bool _isCardNumberEnabled = true;
        public string Phone
        {
            get => _phone;
            set
            {
                // Normalizes before comparing: every '+' is removed and a leading 8 becomes 7. For
                // example, "+89161234567" becomes "89161234567" and then "79161234567".
                var formattedPhone = value.Replace("+", "");
                if (!string.IsNullOrWhiteSpace(formattedPhone) && formattedPhone[0] == '8')
                {
                    formattedPhone = formattedPhone.Remove(0, 1).Insert(0, "7");
                }
                if (!_phone.Equals(formattedPhone))
                {
                    _phone = formattedPhone;
                    // Only values starting with "79" are cut to 11 characters, so "791612345678"
                    // becomes "79161234567". Other prefixes keep their full length.
                    if (!string.IsNullOrWhiteSpace(formattedPhone) && _phone.Length > 11 && _phone[0] == '7' && _phone[1] == '9')
                        _phone = _phone.Substring(0, 11);
                    // Any change disables the card field, including a change to empty. That is why
                    // ClearingInputs re-enables both flags after clearing the text.
                    IsCardNumberEnabled = false;
                    OnPropertyChanged(nameof(Phone));
                }
            }
        }
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                // Card numbers are stored as typed, with no normalization. Any change disables the
                // phone field.
                if (!_cardNumber.Equals(value))
                {
                    _cardNumber = value;
                    IsPhoneEnabled = false;
                    OnPropertyChanged(nameof(CardNumber));
                }
            }
        }
        public bool IsPhoneEnabled
        {
            get => _isPhoneEnabled;
            set
            {
                if (!_isPhoneEnabled.Equals(value))
                {
                    _isPhoneEnabled = value;
                    OnPropertyChanged(nameof(IsPhoneEnabled));
                }
            }
        }
        public bool IsCardNumberEnabled
        {
            get => _isCardNumberEnabled;
            set
            {
                if (!_isCardNumberEnabled.Equals(value))
                {
                    _isCardNumberEnabled = value;
                    OnPropertyChanged(nameof(IsCardNumberEnabled));
                }
            }
        }
        public GuestCheckinModel()
        {
        }

        public GuestCheckinModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;
            _orderId = orderId;
            ViewManager = viewManager;
            _onError = onError;
            // The prefill runs under the loading indicator. Setting Phone or CardNumber through
            // their setters also disables the other input.
            RunLoadingOperation(() => LoadCheckinData());
        }
        public void LoadCheckinData()
        {
            // Declared outside the try so the catch can log the order number and id. They log as
            // null if the order lookup itself failed.
            IOrder curentOrder = null;
            try
            {
                curentOrder = PluginContext.Operations.GetOrderById(_orderId);
                var checkinData = curentOrder.GetCheckinData();
                if (checkinData != null)
                {
                    // A stored phone takes precedence; the card number (OriginId) is used only
                    // when no phone was saved.
                    if (!string.IsNullOrWhiteSpace(checkinData.UserPhone))
                    {
                        Phone = checkinData.UserPhone;
                    }
                    else if (!string.IsNullOrWhiteSpace(checkinData.OriginId))
                    {
                        CardNumber = checkinData.OriginId;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while loading user data attached to order {OrderNum}:{OrderId}: {ErrorMessage}",
                    curentOrder?.Number, curentOrder?.Id, ex.Message);
            }
        }
        public void ShowPhoneKeyboard()
        {
            try
            {
                // The keyboard starts from the current phone without '+'. Its result goes through
                // the Phone setter, so the 8-to-7 and length rules apply. A blank result
                // re-enables both inputs.
                Phone = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_phone_number_title"), Phone.Replace("+", ""), 12);
                if (string.IsNullOrWhiteSpace(Phone))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
        public void ShowCardNumberKeyboard()
        {
            try
            {
                // Same flow as the phone keyboard, but with no normalization and a length argument
                // of 10.
                CardNumber = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_card_number_title"), CardNumber, 10);
                if (string.IsNullOrWhiteSpace(CardNumber))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
        /// <summary>
        /// Clearing Phone disables the card field, and clearing CardNumber disables the phone
        /// field. The last two lines turn both back on.
        /// </summary>
        public void ClearingInputs()
        {
            Phone = string.Empty;
            CardNumber = string.Empty;
            IsPhoneEnabled = true;
            IsCardNumberEnabled = true;
        }
        /// <summary>
        /// Going back rebuilds the selector popup with the same order and context values.
        /// </summary>
        public void GoToBackPopUp()
        {
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, ViewManager, _onError, _operationService));
        }
        public void ClosePopUp()
        {
            try
            {
                // Cancellation is reported to the caller as an OperationCanceledException. The
                // finally block closes the session even if the callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }
        /// <summary>
        /// Phone takes precedence over card number. On any failure an error message is added and
        /// the method returns, leaving this popup open. The loading text changes once the lookup
        /// succeeds.
        /// </summary>
        public void GoToUserInfo()
            => RunLoadingOperation(() =>
            {
                var curentOrder = PluginContext.Operations.GetOrderById(_orderId);
                SetLoadingMessage(CultureHelper.GetCultureString("string_request_information_about_guest"));
                if (!string.IsNullOrWhiteSpace(Phone))
                {
                    var response = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, Phone));
                    // A missing Data object counts as a failure, the same as a non-Ok status.
                    if (response.Data?.Status != ResponceStatus.Ok)
                    {
                        PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_phone_number_info"), Phone));
                        return;
                    }
                    curentOrder.SetCheckinData(CheckinData.Parse(response.Data), _operationService);
                }
                else if (!string.IsNullOrWhiteSpace(CardNumber))
                {
                    var response = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.CardNumber, CardNumber));
                    if (response.Data?.Status != ResponceStatus.Ok)
                    {
                        PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_card_number_info"), CardNumber));
                        return;
                    }
                    curentOrder.SetCheckinData(CheckinData.Parse(response.Data), _operationService);
                }
                else
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_you_must_enter_phone_or_card_number"));
                    return;
                }
                SetLoadingMessage(CultureHelper.GetCultureString("string_opening_information_about_guest"));
                PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        /// <summary>
        /// Both inputs are cleared first, then the value is tested as a phone and as a card number.
        /// Phone wins if both validators accept it. If neither accepts it, both fields stay empty
        /// and enabled.
        /// </summary>
        public void OnBarcodeScanned(string value)
            => RunLoadingOperation(() =>
            {
                try
                {
                    ClearingInputs();
                    var phoneValidator = new PhoneValidator();
                    var cardNumberValidator = new CardNumberValidator();
                    var phoneValidationResult = phoneValidator.Validate(value);
                    var cardNumberValidationResult = cardNumberValidator.Validate(value);
                    if (phoneValidationResult.IsValid)
                    {
                        Phone = value;
                    }
                    else if (cardNumberValidationResult.IsValid)
                    {
                        CardNumber = value;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An attempt to process the scanned value failed with an error: {ErrorMessage}", ex.Message);
                }
                finally
                {
                    // Runs whether or not processing failed. It re-queries the GoToUserInfo
                    // command's CanExecute on the UI thread so the button reflects the new input.
                    ClearLoadingMessage();
                    ViewModel.Window.Dispatcher.Invoke(() => (ViewModel as GuestCheckinViewModel).GoToUserInfoCommand.RaiseCanExecuteChanged());
                }
            });
    }
}
