/*
 * Binds a guest check-in window to its model: phone and card inputs, their enabled flags and
 * commands all pass straight through to GuestCheckinModel. The constructor makes sure a model
 * exists, so setters write to Model directly, while getters and commands still tolerate a null
 * one. Hint texts change depending on whether the model has a view manager.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Resto.Front.Api;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class GuestCheckinViewModel : BaseViewModel
    {
        public GuestCheckinModel Model => base.Model as GuestCheckinModel;

        #region Properties

        #region Input Properties

        public string Phone
        {
            get => Model?.Phone;
            set => Model.Phone = value;
        }

        public string CardNumber
        {
            get => Model?.CardNumber;
            set => Model.CardNumber = value;
        }

        #endregion Input Properties

        #region Input Buttons Properties

        public bool IsPhoneEnabled
        {
            // A missing model reads as disabled rather than throwing.
            get => Model?.IsPhoneEnabled ?? false;
            set => Model.IsPhoneEnabled = value;
        }

        public bool IsCardNumberEnabled
        {
            get => Model?.IsCardNumberEnabled ?? false;
            set => Model.IsCardNumberEnabled = value;
        }

        #endregion Input Buttons Properties

        #region Text Properties

        /// <summary>
        /// With no view manager the scan-card hint is shown and the second hint is empty. With one,
        /// both description strings are used.
        /// </summary>
        public string FirstHintText => (Model?.ViewManager == null)
            ? CultureHelper.GetCultureString("string_to_check_in_scan_guest_card")
            : CultureHelper.GetCultureString("string_guest_check_in_description");

        public string SecondHintText => (Model?.ViewManager == null)
            ? string.Empty
            : CultureHelper.GetCultureString("string_guest_check_in_description_second");

        #endregion Text Properties

        #endregion Properties

        #region Commands

        public RelayCommand ShowPhoneKeyboardCommand => new(_ => { Model?.ShowPhoneKeyboard(); });

        public RelayCommand ShowCardNumberKeyboardCommand => new(_ => { Model?.ShowCardNumberKeyboard(); });

        public RelayCommand ClosePopUpCommand => new(_ => { Model?.ClosePopUp(); });

        public RelayCommand ClearingInputCommand => new(_ => { Model?.ClearingInputs(); });

        public RelayCommand GoToBackPopUpCommand => new(_ => { Model?.GoToBackPopUp(); });

        /// <summary>
        /// The command is enabled once the phone passes PhoneValidator or the card number has any
        /// non-blank text; for example, an empty phone with card "123" is enough.
        /// </summary>
        public RelayCommand GoToUserInfoCommand => new
        (
            execute: _ => { Model?.GoToUserInfo(); },
            canExecute: _ => new PhoneValidator().Validate(Phone).IsValid || !string.IsNullOrWhiteSpace(CardNumber)
        );

        #endregion Commands

        /// <summary>
        /// A model already set on the base is kept, and a fresh GuestCheckinModel is created only
        /// when none is present.
        /// </summary>
        public GuestCheckinViewModel() => base.Model = base.Model ?? new GuestCheckinModel();
    }
}
