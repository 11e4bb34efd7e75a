/*
 * Binds an address and apply and cancel actions to a CheckingPointSaleDataModel; no model is
 * created here, so with none Address reads null while setting it or running either command throws.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models.Config;

namespace Plugin.SailPlay.App.Wpf.ViewModels.Config
{
    public class CheckingPointSaleDataViewModel : BaseViewModel
    {
        public new CheckingPointSaleDataModel Model => base.Model as CheckingPointSaleDataModel;

        public string Address
        {
            get => Model?.Address;
            set => Model.Address = value;
        }

        public RelayCommand ApplyCommand => new RelayCommand(_ => Model.Apply());
        public RelayCommand CancelCommand => new RelayCommand(_ => Model.Cancel());
    }
}
