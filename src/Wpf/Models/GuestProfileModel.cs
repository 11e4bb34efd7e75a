/*
 * Edits a guest's profile, keyed by phone number: first, last and middle name, gender and birth
 * date. The constructor loads the current values from the user service. Each keyboard method edits
 * one field, and Save sends all fields back in a single update. The birth date is held as eight
 * digits in day-month-year order and is turned into year-month-day form only for validation and
 * sending. After a successful save, the view session closes when there is no order. With an order,
 * the returned user data becomes the order's checkin data and the guest info view opens.
 */
using System;
using System.Collections.Generic;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Params;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Models;

namespace Plugin.SailPlay.App.Wpf.Models
{
    internal class GuestProfileModel : BaseModel
    {
        private readonly string _phone;
        private Guid? _orderId;
        private readonly IViewManager _viewManager;
        private readonly Action<Exception> _onError;
        private readonly IOperationService _operationService;
        private string _birthDate = string.Empty;
        /// <summary>
        /// LoadUserInfo also substitutes this value when the service reports Gender.None.
        /// </summary>
        private Clients.SailPlay.Enums.Gender _gender = Clients.SailPlay.Enums.Gender.Female; // гендер по умолчанию "Ж"
        private string _firstName = string.Empty;
        private string _lastName = string.Empty;
        private string _middleName = string.Empty;
        public string BirthDate
        {
            get => _birthDate;
            set
            {
                if (_birthDate != value)
                {
                    _birthDate = value;
                    OnPropertyChanged(nameof(BirthDate));
                }
            }
        }
        public Clients.SailPlay.Enums.Gender Gender
        {
            get => _gender;
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged(nameof(Gender));
                }
            }
        }
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }
        public string LastName
        {
            get => _lastName;
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged(nameof(LastName));
                }
            }
        }
        public string MiddleName
        {
            get => _middleName;
            set
            {
                if (_middleName != value)
                {
                    _middleName = value;
                    OnPropertyChanged(nameof(MiddleName));
                }
            }
        }
        /// <summary>
        /// Reorders the eight stored digits into year-month-day, so "05031990" becomes
        /// "1990-03-05". Returns null for a blank date. A value shorter than eight characters
        /// throws IndexOutOfRangeException, which IsValidDate catches.
        /// </summary>
        public string CorrectBirthDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                    return null;
                var day = $"{_birthDate[0]}{_birthDate[1]}";
                var month = $"{_birthDate[2]}{_birthDate[3]}";
                var year = $"{_birthDate[4]}{_birthDate[5]}{_birthDate[6]}{_birthDate[7]}";
                return $"{year}-{month}-{day}";
            }
        }
        /// <summary>
        /// Returns false for a blank value, more than 8 characters, fewer than 8 (index exception),
        /// or an impossible date. For example, "31021990" gives "1990-02-31", and DateTime.Parse
        /// rejects it. A valid date must also be strictly earlier than the current local time.
        /// </summary>
        public bool IsValidDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                    return false;
                if (_birthDate.Length > 8)
                    return false;
                try
                {
                    var isoDateTime = DateTime.Parse(CorrectBirthDate);
                    return isoDateTime < DateTimeOffset.Now.DateTime;
                }
                catch (IndexOutOfRangeException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        public GuestProfileModel()
        {
        }

        public GuestProfileModel(string phone, Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;
            _viewManager = viewManager;
            // Without a view manager, the session switches to the action selector for this order.
            // Construction then continues and still starts the user-info load.
            if (_viewManager == null)
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(orderId.Value, viewManager, onError, _operationService));
            _phone = phone;
            _orderId = orderId;
            _onError = onError;
            // Fields keep their defaults until LoadUserInfo fills them. If the lookup fails, only
            // an error message is added.
            RunLoadingOperation(() =>
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_getting_information_about_guest"));
                LoadUserInfo();
            });
        }
        public void ShowBirthDateKeyboard()
        {
            try
            {
                // The keyboard starts from the stored digits. Dots are stripped, so "05.03.1990"
                // becomes "05031990", and a null result keeps the previous value. An invalid date
                // adds an error message and clears the field, as does any exception.
                var enteredBirthDate = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_date_birth"), BirthDate, 10);
                enteredBirthDate = enteredBirthDate?.Replace(".", "");
                BirthDate = enteredBirthDate ?? BirthDate;
                if (!IsValidDate)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_date_entered"));
                    BirthDate = string.Empty;
                }
            }
            catch (Exception ex)
            {
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_date_entered"));
                Log.Error(ex, ex.Message);
                BirthDate = string.Empty;
            }
        }
        public void ShowFirstNameKeyboard()
        {
            try
            {
                // Each name keyboard starts from the current value with a length argument of 25.
                // Exceptions are only logged, and the field keeps its old value.
                FirstName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_name"), FirstName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
        public void ShowLastNameKeyboard()
        {
            try
            {
                LastName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_last_name"), LastName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
        public void ShowMiddleNameKeyboard()
        {
            try
            {
                MiddleName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_middle_name"), MiddleName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
        public void MaleSelect()
        {
            Gender = Clients.SailPlay.Enums.Gender.Male;
        }
        public void FemaleSelect()
        {
            Gender = Clients.SailPlay.Enums.Gender.Female;
        }
        public void ClosePopUp()
        {
            try
            {
                // Same cancel pattern as the other popups: the callback gets an
                // OperationCanceledException, and the session closes in every case.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }
        public void Save()
            => RunLoadingOperation(() =>
        {
            SetLoadingMessage(CultureHelper.GetCultureString("string_saving_information_about_guest"));
            // The user is identified by the phone given at construction. A blank birth date is
            // sent as null through CorrectBirthDate. Gender goes as the enum value.
            var responce = PluginContext.UserClient.UpdateUser(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone), new System.Collections.Generic.Dictionary<UpdateUserParam, object>()
            {
                { UpdateUserParam.BirthdayDate, CorrectBirthDate },
                { UpdateUserParam.LastName, LastName },
                { UpdateUserParam.FirstName, FirstName },
                { UpdateUserParam.MiddleName, MiddleName },
                { UpdateUserParam.Gender, Gender }
            });
            // A null response or null Data fails here, so the dereference further down only
            // happens on success.
            if (responce?.Data?.Status != ResponceStatus.Ok)
            {
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_save_user_data"));
                return;
            }

            // Without an order the profile is saved and the popup simply closes; no checkin data
            // is written.
            if (!_orderId.HasValue)
            {
                PluginContext.ViewSession.Close();
                return;
            }

            var curentOrder = PluginContext.Operations.GetOrderById(_orderId.Value);
            curentOrder.SetCheckinData(CheckinData.Parse(responce.Data), _operationService);

            PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(_orderId.Value, _viewManager, _onError, _operationService));
        });
        private void LoadUserInfo()
        {
            var response = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone));
            if (response.Data?.Status != ResponceStatus.Ok)
            {
                PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_get_information_about_user_number"), _phone));
                return;
            }
            // Gender.None from the service becomes Female, so one of the two selection buttons is
            // always active.
            Gender = response.Data.Sex == Clients.SailPlay.Enums.Gender.None ? Clients.SailPlay.Enums.Gender.Female : response.Data.Sex;
            FirstName = response.Data.FirstName;
            LastName = response.Data.LastName;
            MiddleName = response.Data.MiddleName;
            // Formatted as ddMMyyyy to match the eight-digit form the keyboard, CorrectBirthDate
            // and IsValidDate work with. A missing date becomes empty.
            BirthDate = response.Data.BirthDate?.ToString("ddMMyyyy") ?? string.Empty;
        }
    }
}
