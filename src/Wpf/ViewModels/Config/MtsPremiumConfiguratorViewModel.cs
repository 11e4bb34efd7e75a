/*
 * Exposes the configurator model's authorization token, location id and stage flags to data
 * binding, and forwards each command to a model method. The getters work without a model: strings
 * read as null, SuccessStage and FailStage as false, and DefaultStage as true. The setters and
 * commands expect a model of this type to be set. Each command property builds a new RelayCommand
 * every time it is read.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.Models.Config;

namespace Plugin.SailPlay.App.Wpf.ViewModels.Config
{
    public class MtsPremiumConfiguratorViewModel : BaseViewModel
    {
        /// <summary>
        /// Hides the base Model with a typed view. It yields null when the base model is missing or
        /// of another type.
        /// </summary>
        public new MtsPremiumConfiguratorModel Model => base.Model as MtsPremiumConfiguratorModel;
        public string AuthorizationToken
        {
            get => Model?.AuthorizationToken;
            set => Model.AuthorizationToken = value;
        }

        public string LocationId
        {
            get => Model?.LocationId;
            set => Model.LocationId = value;
        }

        public bool SuccessStage
        {
            get => Model?.SuccessStage ?? false;
            set => Model.SuccessStage = value;
        }
        public bool FailStage
        {
            get => Model?.FailStage ?? false;
            set => Model.FailStage = value;
        }
        public bool DefaultStage => Model?.DefaultStage ?? true;

        public RelayCommand ShowAuthorizationTokenKeyboardCommand => new RelayCommand(_ => Model.ShowAuthorizationTokenKeyboard());

        public RelayCommand ShowLocationIdKeyboardCommand => new RelayCommand(_ => Model.ShowLocationIdKeyboard());

        public RelayCommand ApplyCommand => new RelayCommand(_ => Model.Apply());
        public RelayCommand CancelCommand => new RelayCommand(_ => Model.Cancel());
        public RelayCommand ClearingInputCommand => new RelayCommand(_ => Model.ClearingInput());
    }
}
