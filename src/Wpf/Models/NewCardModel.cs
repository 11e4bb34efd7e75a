/*
 * Backs a WPF form that issues a new loyalty card to a guest whose account already exists under a
 * phone number. Input handling matches the guest registration form: on-screen keyboards fill
 * Phone, Code and CardNumber, and a SailPlaySmsHelper drives the resend button text and checks the
 * SMS code. NewCardRegistration requires the phone to be known, creates the card as its own
 * account, merges it into the phone's account, refreshes the guest data onto the order when there
 * is one, and then opens either the order guest info view or the guest profile view. Failures end
 * the flow with an operator error message instead of an exception.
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
    class NewCardModel : BaseModel
    {
        #region Fields
        /// <summary>
        /// Optional order id: when it is null, GoToBack closes the window, and NewCardRegistration
        /// skips the order update and opens the profile view with a null order id.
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
        /// A positive value puts the formatted seconds text on the resend button; zero or less
        /// restores the default send-code caption.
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
        /// Changing the number resets the resend counter and clears the code, so a new code has to
        /// be entered for the new phone.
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

        private static string SendSmsButtonDefaultText =>
            CultureHelper.GetCultureString("string_send_sms_code");

        #endregion


        #region Life cycle
        /// <summary>
        /// Leaves every field at its default with no SMS helper, so CanNewCardRegistration always
        /// returns false.
        /// </summary>
        public NewCardModel() { }

        public NewCardModel(Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;
            _viewManager = viewManager;
            if (_viewManager == null)
            {
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator((Guid)orderId, _viewManager, onError, _operationService));
            }
            _orderId = orderId;
            _onError = onError;
            // Setting the counter to 0 already puts the default caption on the button; the text
            // fields are set directly so the Phone setter's resets do not run.
            NumberSecondsBeforeSending = 0;
            _phone = string.Empty;
            _code = string.Empty;
            _cardNumber = string.Empty;
            ResendButtonText = SendSmsButtonDefaultText;
            // The helper's seconds value flows into NumberSecondsBeforeSending and from there into
            // the resend button text.
            _smsHelper = new SailPlaySmsHelper(secondsLeft => NumberSecondsBeforeSending = secondsLeft);
        }
        /// <summary>
        /// Signals cancellation through _onError, and the finally block closes the view session
        /// even if that callback throws.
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
            // The null check covers the parameterless constructor, which creates no helper.
            if (disposing) _smsHelper?.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        public void ShowPhoneKeyboard()
        {
            try
            {
                // The '+' is removed before the value is shown, and the result passes through the
                // Phone setter, which clears the code and resets the counter.
                Phone = KeyboardHelper.ShowKeyboard(
                    _viewManager,
                    ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_phone_number_title"),
                    Phone.Replace("+", ""),
                    12);
            }
            catch (Exception e)
            {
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
        /// Goes through the Phone setter, so the code and resend counter are cleared too.
        /// </summary>
        public void ClearingInput() => Phone = string.Empty;

        public void GoToBack()
        {
            if (!_orderId.HasValue)
            {
                ViewModel.Window.Close();
                return;
            }
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator((Guid)_orderId, _viewManager, _onError, _operationService));
        }

        /// <summary>
        /// Runs inside RunLoadingOperation, with SetLoadingMessage naming each step as it starts.
        /// </summary>
        public void NewCardRegistration() => RunLoadingOperation(() =>
        {
            try
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_checking_existing_guests"));
                // A null response or an unsuccessful RestSharp response stops the flow before any
                // card is created.
                var findUserResponce = PluginContext.UserClient.GetUserInfo(new(UserIdParam.Phone, Phone), loyaltyContextId: 0);

                if (findUserResponce == null)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_register_new_guest_card"));
                    return;
                }
                if (!findUserResponce.IsSuccessful)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_register_new_guest_card"));
                    return;
                }
                var findUserResponceData = findUserResponce.Data;

                var isNumberValid = findUserResponceData?.Status == ResponceStatus.Ok;

                // Unlike registration, an unknown phone is an error here, because the card can
                // only be added to an existing account.
                if (!isNumberValid)
                {
                    PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_account_not_found_for_number"), Phone));
                    return;
                }

                SetLoadingMessage(CultureHelper.GetCultureString("string_card_issuance"));
                // The card is created as a standalone account; a missing or non-Ok result is
                // reported as the card number already being taken.
                var checkCardResponce = PluginContext.UserClient.CreateUser(new()
                {
                    [UserIdParam.Card] = CardNumber
                }).Data;

                var isCardUndefiend = checkCardResponce == null || checkCardResponce.Status != ResponceStatus.Ok;

                if (isCardUndefiend)
                {
                    PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_card_number_is_already_taken"), CardNumber));
                    return;
                }

                // Folds the card account into the phone's account; the card is already created at
                // this point, so a failure here leaves it as a separate account.
                var mergeUsersResponce = PluginContext.UserClient.MergeUsers(
                    new(FromUserParam.Card, CardNumber),
                    new(ToUserParam.Phone, Phone)).Data;

                if (mergeUsersResponce == null || mergeUsersResponce.Status != ResponceStatus.Ok)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_register_new_guest_card"));
                    return;
                }

                // Without an order, this merge response is the data the name check below reads.
                findUserResponceData = mergeUsersResponce;

                PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_new_card_registered"));
                if (_orderId != null)
                {
                    var order = PluginContext.Operations.GetOrderById((Guid)_orderId);

                    // With an order, the phone account is read again after the merge, and that
                    // data feeds both the checkin data and the name check; both paths leave the
                    // data non-null with an Ok status before the name check.
                    findUserResponceData = PluginContext.UserClient.GetUserInfo(new(UserIdParam.Phone, Phone), loyaltyContextId: 0).Data;

                    if (findUserResponceData == null || findUserResponceData.Status != ResponceStatus.Ok)
                    {
                        PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_get_information_about_user_number"), Phone));
                        return;
                    }
                    
                    // The refreshed guest data is parsed and written onto the order through the
                    // operation service.
                    order.SetCheckinData(CheckinData.Parse(findUserResponceData, false), _operationService);
                }

                // A guest info view is shown only when first, last and middle names are all filled
                // in and there is an order; otherwise the profile view opens.
                if (_orderId.HasValue && !string.IsNullOrWhiteSpace(findUserResponceData.FirstName) &&
                    !string.IsNullOrWhiteSpace(findUserResponceData.LastName) &&
                    !string.IsNullOrWhiteSpace(findUserResponceData.MiddleName))
                {
                    PluginContext.ViewSession.ShowView(() =>
                        OrderGuestInfoView.Generator((Guid)_orderId, _viewManager, _onError, _operationService));
                }
                else
                {
                    // _orderId is passed as is, so the profile view may receive null here.
                    PluginContext.ViewSession.ShowView(() =>
                        GuestProfileView.Generator(Phone, _orderId, _viewManager, _onError, _operationService));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                // The exception message is inserted into the localized failure text shown to the
                // operator.
                PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_issue_new_card"), e.Message));
            }
        });


        #region Conditions
        /// <summary>
        /// All three checks must pass, in this order: SMS code, then phone, then card; &amp;&amp;
        /// stops at the first false, so later validators are not called. Exceptions count as false.
        /// </summary>
        public bool CanNewCardRegistration()
        {
            try
            {
                return (_smsHelper?.SmsCodeCheck(Code) ?? false) &&
                       new PhoneValidator().Validate(Phone).IsValid &&
                       new CardNumberValidator().Validate(CardNumber).IsValid;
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
                // Sends for the phone held in the backing field; errors are only logged, so the
                // button text stays as it was.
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
