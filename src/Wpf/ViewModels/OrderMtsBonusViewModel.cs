/*
 * Gives the MTS bonus step of an order two commands, returning from the pop-up or continuing to
 * the order, both calling an OrderMtsBonusModel that the constructor creates when the base holds
 * none.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    public class OrderMtsBonusViewModel : BaseViewModel
    {
        public new OrderMtsBonusModel Model => base.Model as OrderMtsBonusModel;

        public RelayCommand BackCommand => new RelayCommand(obj => { Model?.GoToBackPopUp(); });
        public RelayCommand ToOrderCommand => new RelayCommand(obj => { Model?.ToOrder(); });

        public OrderMtsBonusViewModel()
        {
            base.Model = base.Model ?? new OrderMtsBonusModel();
        }
    }
}
