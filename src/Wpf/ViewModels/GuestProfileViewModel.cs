/*
 * Lets a view edit a guest profile by forwarding birth date, gender and name fields to a
 * GuestProfileModel and turning button presses into its keyboard, gender, close and save calls.
 * Reads use null-conditional access and return null or a default when there is no model, while
 * writes assume a model exists.
 */
using Clients.SailPlay.Enums;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class GuestProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Null when the base model is not a GuestProfileModel, because the as-cast yields null
        /// instead of throwing.
        /// </summary>
        public new GuestProfileModel Model => base.Model as GuestProfileModel;

        public string BirthDate
        {
            get => Model?.BirthDate;
            set => Model.BirthDate = value;
        }
        public Gender Gender
        {
            // With no model the gender reads as Male, so the male button is disabled and the
            // female one is enabled but does nothing.
            get => Model?.Gender ?? Gender.Male;
            set => Model.Gender = value;
        }
        public string FirstName
        {
            get => Model?.FirstName;
            set => Model.FirstName = value;
        }
        public string LastName
        {
            get => Model?.LastName;
            set => Model.LastName = value;
        }
        public string MiddleName
        {
            get => Model?.MiddleName;
            set => Model.MiddleName = value;
        }

        public RelayCommand BirthDateKeyboardCommand => new RelayCommand(_ => { Model?.ShowBirthDateKeyboard(); });
        public RelayCommand FirstNameKeyboardCommand => new RelayCommand(_ => { Model?.ShowFirstNameKeyboard(); });
        public RelayCommand LastNameKeyboardCommand => new RelayCommand(_ => { Model?.ShowLastNameKeyboard(); });
        public RelayCommand MiddleNameKeyboardCommand => new RelayCommand(_ => { Model?.ShowMiddleNameKeyboard(); });
        /// <summary>
        /// Each button is enabled while the gender is not yet its own.
        /// </summary>
        public RelayCommand MaleSelectCommand => new RelayCommand(_ => { Model?.MaleSelect(); }, _ => Gender != Gender.Male);
        public RelayCommand FemaleSelectCommand => new RelayCommand(_ => { Model?.FemaleSelect(); }, _ => Gender != Gender.Female);

        public RelayCommand CloseCommand => new RelayCommand(_ => { Model?.ClosePopUp(); });
        public RelayCommand SaveCommand => new RelayCommand(_ => { Model?.Save(); });

        public GuestProfileViewModel()
        {
            // Keeps a model the base class already holds and creates a fresh one only when there
            // is none.
            base.Model = base.Model ?? new GuestProfileModel();
        }
    }
}
