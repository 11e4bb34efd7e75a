/*
 * Drives guest registration by phone, SMS code and card number, forwarding each field to a
 * GuestRegistrationModel and calling its keyboard, clearing, navigation, code-sending and
 * registration methods. The second lambda of each command decides when its button is available,
 * mostly from model state.
 */
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using System;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class GuestRegistrationViewModel : BaseViewModel
    {

        public new GuestRegistrationModel Model => base.Model as GuestRegistrationModel;

        public int NumberSecondsBeforeSending
        {
            // A zero countdown, which is also the value without a model, is what lets the
            // send-code button enable.
            get => Model?.NumberSecondsBeforeSending ?? 0;
            set => Model.NumberSecondsBeforeSending = value;
        }
        public string Phone
        {
            get => Model?.Phone;
            set => Model.Phone = value;
        }
        public string Code
        {
            get => Model?.Code;
            set => Model.Code = value;
        }
        public string CardNumber
        {
            get => Model?.CardNumber;
            set => Model.CardNumber = value;
        }
        public string ResendButtonText
        {
            get => Model?.ResendButtonText;
            set => Model.ResendButtonText = value;
        }

        public RelayCommand CloseCommand => new RelayCommand(_ => { Model?.ClosePopUp(); });
        public RelayCommand ShowPhoneKeyboardCommand => new RelayCommand(_ => { Model?.ShowPhoneKeyboard(); });
        public RelayCommand ShowSmsCodeKeyboardCommand => new RelayCommand(_ => { Model?.ShowSmsCodeKeyboard(); });
        public RelayCommand ShowCardNumberKeyboardCommand => new RelayCommand(_ => { Model?.ShowCardNumberKeyboard(); });
        public RelayCommand ClearingInputCommand => new RelayCommand(_ => { Model?.ClearingInput(); }, _ => !String.IsNullOrEmpty(Phone));
        /// <summary>
        /// Back is available only when the model carries an order id; without a model null != null
        /// is false, so it stays disabled.
        /// </summary>
        public RelayCommand BackCommand => new RelayCommand(_ => { Model?.GoToBack(); }, _ => Model?._orderId != null);
        public RelayCommand RegButtonCommand => new RelayCommand(_ => { Model?.Registration(); }, _ => Model?.CanRegistration() ?? false);
        /// <summary>
        /// Needs both an expired countdown and a phone that PhoneValidator accepts; for example, 5
        /// seconds left keeps it disabled whatever the phone is. A new validator is built on each
        /// check.
        /// </summary>
        public RelayCommand SendCodeButtonCommand => new RelayCommand(_ => { Model?.SendSmsCode(); }, _ => NumberSecondsBeforeSending == 0 && new PhoneValidator().Validate(Phone).IsValid);

        public GuestRegistrationViewModel()
        {
            base.Model = base.Model ?? new GuestRegistrationModel();
        }
    }
}
