/*
 * Backs a WPF form where a guest's phone number, SMS code and optional card number are entered,
 * and a loyalty account is then created or extended with the card. On-screen keyboards from
 * KeyboardHelper fill the bound properties. CanRegistration allows the action only for a valid
 * phone and a code accepted by the SailPlaySmsHelper created in the constructor. Registration
 * looks the phone up through PluginContext.UserClient and picks one of four branches from whether
 * the phone is found and whether the card number validates. On success it writes the result onto
 * the order and opens the guest profile view, and failures are logged and shown as operator
 * messages instead of being thrown.
 */
using System;
using System.Windows;
using Plugin.SailPlay.App.Wpf.Base;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using RestSharp;
using Plugin.SailPlay.App.Helpers;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Plugin.SailPlay.App.Validators;
using Serilog;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Wpf.Views;

namespace Plugin.SailPlay.App.Wpf.Models
{
    class GuestRegistrationModel : BaseModel
    {
        #region Fields
        /// <summary>
        /// Optional order id: when it is null, GoToBack closes the window instead of returning to
        /// the action selector, and Registration reports an error after the account work is already
        /// done.
        /// </summary>
        public readonly Guid? _orderId;
        private readonly IViewManager _viewManager;
        private readonly Action<Exception> _onError;
        private readonly SailPlaySmsHelper _smsHelper;
        private readonly IOperationService _operationService;
        #endregion


        #region Properties
        private int _numberSecondsBeforeSending;
        /// <summary>
        /// A positive value is formatted into the string_seconds text on the resend button, so 30
        /// gives that text with 30 inserted; zero or a negative value restores the default
        /// send-code caption.
        /// </summary>
        public int NumberSecondsBeforeSending
        {
            get => _numberSecondsBeforeSending;
            set
            {
                _numberSecondsBeforeSending = value;
                if (_numberSecondsBeforeSending > 0)
                {
                    ResendButtonText = string.Format(CultureHelper.GetCultureString("string_seconds"), _numberSecondsBeforeSending);
                }
                else
                {
                    ResendButtonText = SendSmsButtonDefaultText;
                }

                OnPropertyChanged(nameof(NumberSecondsBeforeSending));
            }
        }
        private string _phone;
        /// <summary>
        /// Any new number resets the resend counter to zero and clears the entered code, so the
        /// code has to be entered again for the new phone.
        /// </summary>
        public string Phone
        {
            get => _phone;
            set
            {
                _phone = value;
                NumberSecondsBeforeSending = 0;
                Code = string.Empty;
                OnPropertyChanged(nameof(Phone));
            }
        }
        private string _code;
        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged(nameof(Code));
            }
        }
        private string _cardNumber;
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                _cardNumber = value;
                OnPropertyChanged(nameof(CardNumber));
            }
        }

        private string _resendButtonText;
        public string ResendButtonText
        {
            get => _resendButtonText;
            set
            {
                _resendButtonText = value;
                OnPropertyChanged(nameof(ResendButtonText));
            }
        }

        /// <summary>
        /// Read from CultureHelper on every access rather than cached.
        /// </summary>
        private static string SendSmsButtonDefaultText =>
            CultureHelper.GetCultureString("string_send_sms_code");

        #endregion


        #region Life cycle
        /// <summary>
        /// Leaves every field at its default and creates no SMS helper, so CanRegistration returns
        /// false: a null helper makes the code check false, and validator exceptions are caught as
        /// false.
        /// </summary>
        public GuestRegistrationModel() { }

        public GuestRegistrationModel(Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;
            // With no view manager the action selector view is shown, but construction still
            // continues and finishes setting up the model.
            if (viewManager == null)
            {
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator((Guid)orderId, viewManager, onError, _operationService));
            }
            _orderId = orderId;
            _viewManager = viewManager;
            _onError = onError;
            // Setting the counter to 0 already fills ResendButtonText with the default caption;
            // phone, code and card are set through their fields so the Phone setter's resets do
            // not run here.
            NumberSecondsBeforeSending = 0;
            _phone = string.Empty;
            _code = string.Empty;
            _cardNumber = string.Empty;
            ResendButtonText = SendSmsButtonDefaultText;
            // The helper gets a callback that writes its seconds value into
            // NumberSecondsBeforeSending, which in turn refreshes the resend button text.
            _smsHelper = new SailPlaySmsHelper(secondsLeft => NumberSecondsBeforeSending = secondsLeft);
        }
        /// <summary>
        /// Reports cancellation to the caller as an OperationCanceledException; the finally block
        /// closes the view session even if that callback throws.
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                _onError?.Invoke(new OperationCanceledException());

            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The SMS helper is released only on explicit disposal; the null check covers the
            // parameterless constructor, which never creates one.
            if (disposing) _smsHelper?.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        public void ShowPhoneKeyboard()
        {
            try
            {
                // The '+' is stripped from the current value before it is shown, and the result
                // goes through the Phone setter, which also clears the code and resets the
                // counter.
                Phone = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_phone_number_title"),
                    Phone.Replace("+", ""),
                    12);
            }
            catch (Exception e)
            {
                // On a keyboard failure the assignment never happens, so the property keeps its
                // previous value and the error is only logged.
                Log.Error(e, e.Message);
            }
        }

        public void ShowSmsCodeKeyboard()
        {
            try
            {
                Code = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_code_from_sms"),
                    Code,
                    4);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        public void ShowCardNumberKeyboard()
        {
            try
            {
                CardNumber = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_card_number_title"),
                    CardNumber,
                    10);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Goes through the Phone setter, so the SMS code and resend counter are reset as well.
        /// </summary>
        public void ClearingInput() => Phone = string.Empty;

        public void GoToBack()
        {
            // Without an order there is no action selector to go back to, so the window itself is
            // closed.
            if (!_orderId.HasValue)
            {
                ViewModel.Window.Close();
                return;
            }
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator((Guid)_orderId, _viewManager, _onError, _operationService));
        }

        /// <summary>
        /// The whole flow is handed to RunLoadingOperation as a delegate; each SetLoadingMessage
        /// call names the step in progress.
        /// </summary>
        public void Registration() => RunLoadingOperation(() =>
        {
            try
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_checking_existing_guests"));
                // Looks the guest up by phone in loyalty context 0; a null response or an
                // unsuccessful RestSharp response stops the flow with the generic failure message
                // before any account is changed.
                var findUserResponce = PluginContext.UserClient.GetUserInfo(new(UserIdParam.Phone, Phone), loyaltyContextId: 0);

                if (findUserResponce == null)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_create_guest_account"));
                    return;
                }
                if (!findUserResponce.IsSuccessful)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_create_guest_account"));
                    return;
                }
                UserData responceData = findUserResponce.Data;

                // isNumberValid means the phone already belongs to an account; a card counts as
                // supplied only when CardNumberValidator accepts it, so an empty or malformed card
                // number is treated as no card.
                var isNumberValid = responceData?.Status == ResponceStatus.Ok;
                var isCardNumberInvalid = !new CardNumberValidator().Validate(CardNumber).IsValid;

                // Four cases follow: unknown phone without a valid card creates a phone-only
                // account; unknown phone with a valid card creates one account with both; known
                // phone with a valid card adds the card by merge; known phone without a valid card
                // is rejected as already taken.
                if (!isNumberValid && isCardNumberInvalid)
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_create_guest_by_phone_number"));
                    responceData = PluginContext.UserClient.CreateUser(new()
                    {
                        [UserIdParam.Phone] = Phone,
                    }).Data;
                    if (responceData?.Status != ResponceStatus.Ok)
                    {
                        PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_create_guest_account"));
                        return;
                    }
                    PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_guest_registered_successfully"));
                }
                else if (!isNumberValid && !isCardNumberInvalid)
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_creating_guest_by_phone_number_with_attached_card"));
                    responceData = PluginContext.UserClient.CreateUser(new()
                    {
                        [UserIdParam.Phone] = Phone,
                        [UserIdParam.Card] = CardNumber
                    }).Data;
                    if (responceData?.Status == ResponceStatus.Ok)
                        PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_guest_registered_successfully"));
                    else
                    {
                        PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_account_has_not_been_created"));
                        return;
                    }
                }
                else if (isNumberValid && !isCardNumberInvalid)
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_linking_new_card_to_guest"));
                    // The card is first created as an account of its own; only if that succeeds is
                    // it merged into the phone's account.
                    UserData newCardResponce = PluginContext.UserClient.CreateUser(new()
                    {
                        [UserIdParam.Card] = CardNumber,
                    }).Data;
                    if (newCardResponce == null || newCardResponce.Status != ResponceStatus.Ok)
                    {
                        PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_account_has_not_been_created"));
                        return;
                    }

                    // Merges from the card identity into the phone identity; responceData becomes
                    // the merge result, which is what gets attached to the order below.
                    responceData = PluginContext.UserClient.MergeUsers(
                        new(FromUserParam.Card, CardNumber),
                        new(ToUserParam.Phone, Phone)).Data;

                    if (responceData?.Status != ResponceStatus.Ok)
                    {
                        PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_register_new_guest_card"));
                        return;
                    }

                    PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_new_card_registered"));
                }
                else
                {
                    Log.Error("Unable to create an account for {Phone} because the number is already taken.", Phone);
                    PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_unable_to_create_an_account_because_number_is_already_taken"), Phone));
                    return;
                }

                // Each success branch arrives here with responceData holding its latest create or
                // merge result; without an order the account already exists, yet the operator sees
                // the not-created message.
                if (_orderId != null)
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_adding_guest_to_order"));
                    // Checkin data parsed from the response is written onto the order before the
                    // profile view replaces the current one.
                    PluginContext.Operations.GetOrderById((Guid)_orderId).SetCheckinData(CheckinData.Parse(responceData, false), _operationService);
                    PluginContext.ViewSession.ShowView(() => GuestProfileView.Generator(Phone, (Guid)_orderId, _viewManager, _onError, _operationService));
                }
                else
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_account_has_not_been_created"));
                    Log.Error("The account has not been created. Order ID is empty.");
                }
            }
            catch (Exception e)
            {
                // Any exception from the client calls or the order update is logged and reported
                // with the generic not-created message.
                Log.Error(e, e.Message);
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_account_has_not_been_created"));
            }
        });


        #region Conditions
        /// <summary>
        /// Requires a valid phone and a code the SMS helper accepts; the card is not checked
        /// because Registration treats an invalid card as no card. Exceptions are logged and count
        /// as false.
        /// </summary>
        public bool CanRegistration()
        {
            try
            {
                return new PhoneValidator().Validate(Phone).IsValid &&
                       (_smsHelper?.SmsCodeCheck(Code) ?? false);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                return false;
            }
        }
        #endregion

        #region Tools
        public void SendSmsCode()
        {
            try
            {
                // Uses the backing field directly; any failure, including a null helper from the
                // parameterless constructor, is only logged.
                _smsHelper.SendAndGetSmsCode(_phone);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }
        #endregion
    }
}
