/*
 * Handles entering a promocode during an order: it forwards the code, its activation flag and its
 * status to an OrderPromocodeModel, and maps keyboard, clear, activate, remove, back and continue
 * buttons to model calls.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    internal class OrderPromocodeViewModel : BaseViewModel
    {
        public new OrderPromocodeModel Model => base.Model as OrderPromocodeModel;

        public string Promocode
        {
            get => Model?.Promocode;
            set => Model.Promocode = value;
        }
        public bool IsPromocodeActivated
        {
            get => Model?.IsPromocodeActivated ?? false;
            set => Model.IsPromocodeActivated = value;
        }
        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            // Status falls back to Default when no model is attached.
            get => Model?.PromocodeStatus ?? PromocodeHelper.PromocodeStatus.Default;
            set => Model.PromocodeStatus = value;
        }

        /// <summary>
        /// Clearing is offered only while some code has been entered.
        /// </summary>
        public RelayCommand ClearingInputCommand => new RelayCommand(obj => { Model?.ClearingInput(); }, obj => !string.IsNullOrEmpty(Promocode));
        public RelayCommand PromocodeKeyboardCommand => new RelayCommand(_ => { Model?.ShowPromocodeKeyboard(); });
        public RelayCommand PromocodeActivateCommand => new RelayCommand(_ => { Model?.PromocodeActivate(); });
        public RelayCommand RemovePromocode => new RelayCommand(_ => { Model?.RemovePromocode(); });
        public RelayCommand BackCommand => new RelayCommand(obj => { Model?.GoToBackPopUp(); });
        public RelayCommand ToOrderCommand => new RelayCommand(obj => { Model?.ToOrder(); });
        /// <summary>
        /// Calls the same ToOrder as ToOrderCommand but stays disabled until the promocode is
        /// activated, which reads false without a model.
        /// </summary>
        public RelayCommand ContinueCommand => new RelayCommand(obj => { Model?.ToOrder(); }, _ => IsPromocodeActivated);

        public OrderPromocodeViewModel()
        {
            // Keeps an existing base model, otherwise creates an OrderPromocodeModel.
            base.Model = base.Model ?? new OrderPromocodeModel();
        }
    }
}
