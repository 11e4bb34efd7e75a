/*
 * Drives issuing a new card through the same phone, SMS code and card number steps as guest
 * registration, forwarding fields to a NewCardModel. Only the final button differs, calling the
 * model's new-card registration method and its matching check.
 */
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using System;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class NewCardViewModel : BaseViewModel
    {
        public new NewCardModel Model => base.Model as NewCardModel;

        public int NumberSecondsBeforeSending
        {
            get => Model?.NumberSecondsBeforeSending ?? 0;
            // Setting the countdown writes straight to the model and throws when no NewCardModel
            // is present.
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
        public RelayCommand BackCommand => new RelayCommand(_ => { Model?.GoToBack(); }, _ => Model?._orderId != null);
        /// <summary>
        /// Enabled only when the countdown has reached 0 and PhoneValidator accepts the phone; with
        /// no model the countdown reads 0, so phone validity alone decides.
        /// </summary>
        public RelayCommand SendCodeButtonCommand => new RelayCommand(_ => { Model?.SendSmsCode(); }, _ => NumberSecondsBeforeSending == 0 && new PhoneValidator().Validate(Phone).IsValid);
        /// <summary>
        /// Without a model the ?? false keeps the registration button disabled.
        /// </summary>
        public RelayCommand RegButtonCommand => new RelayCommand(_ => { Model?.NewCardRegistration(); }, _ => Model?.CanNewCardRegistration() ?? false);

        public NewCardViewModel()
        {
            // Keeps any model the base class already holds, otherwise creates a NewCardModel.
            base.Model = base.Model ?? new NewCardModel();
        }
    }
}
