/*
 * Backs the menu popup for one order. Each navigation method replaces the current view-session
 * screen with another popup. It passes along the same order id, view manager, error callback and
 * operation service, so the next screen can come back here. Checkin and promocode data are not
 * cached here; both properties re-read the order through the front API on every access. Going back
 * to the order stops the guest checkin, removes the checkin and promocode data from the order, and
 * then closes the window on its dispatcher.
 */
using System;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Models;

namespace Plugin.SailPlay.App.Wpf.Models
{
    public class ActionSelectorModel : BaseModel
    {
        private Guid _orderId;
        private Action<Exception> _onError;
        private readonly IOperationService _operationService;
        /// <summary>
        /// Each read looks the order up by id again and extracts its attached checkin data, so
        /// ClearOrderData's null check and phone read are two separate lookups.
        /// </summary>
        public CheckinData OrderCheckinData
            => PluginContext.Operations.GetOrderById(_orderId).GetCheckinData();
        public string OrderPromocode
            => PluginContext.Operations.GetOrderById(_orderId).GetPromocodeData();
        public Guid OrderId
            => _orderId;
        public IViewManager ViewManager { get; private set; }

        /// <summary>
        /// Leaves the order id empty and the view manager, callback and service unset. The
        /// navigation methods only work through the four-argument constructor.
        /// </summary>
        public ActionSelectorModel()
        {
        }

        public ActionSelectorModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            ViewManager = viewManager;
            _operationService = operationService;
            _orderId = orderId;
            _onError = onError;
        }
        /// <summary>
        /// Every GoTo method runs inside RunLoadingOperation and hands ShowView a factory, so the
        /// target view is built by the view session. The four context values are passed on
        /// unchanged, which lets the target popup rebuild this selector when the user goes back.
        /// </summary>
        public void GoToRegistrationPopUp()
            => RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => GuestRegistrationView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        public void GoToNewCardPopUp()
            => RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => NewCardView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        public void GoToCheckInPopUp()
            => RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => GuestCheckinView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        public void GoToPromocodePopUp()
            => RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => OrderPromocodeView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        public void GoToMtsBonusPopUp()
            => RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => OrderMtsBonusView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        public void OnBarcodeScanned(string value)
            => RunLoadingOperation(() =>
            {
                // Deciding what the scanned value means and which screen follows is left to the
                // helper. The order is fetched at scan time, not at construction.
                BarcodeScannedHelper.OnBarcodeScanned(value, PluginContext.Operations.GetOrderById(_orderId), _operationService, ViewManager);
            });
        public void ToOrder()
        {
            // Order data is cleared before the window closes. The close goes through the window's
            // Dispatcher because a WPF window may only be touched from the thread that owns it.
            RunLoadingOperation(() =>
            {
                ClearOrderData();
                ViewModel.Window.Dispatcher.Invoke(() =>
                {
                    ViewModel.Window.Close();
                });
            });
        }
        private void ClearOrderData()
        {
            // The remote checkin is stopped by the guest's phone only when the order has checkin
            // data. The order clean-up below runs in both cases.
            if (OrderCheckinData != null)
                PluginContext.UserClient.CheckinStop(OrderCheckinData?.UserPhone);
            // The extension calls chain on the order: promocode data is cleared first, then
            // checkin data, each through the operation service.
            PluginContext.Operations.GetOrderById(_orderId)
                .ClearPromocodeData(_operationService)
                .ClearCheckinData(_operationService);
        }
        public void Close() => ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
        /// <summary>
        /// An explicit dispose drops the view manager and error callback; the order id and
        /// operation service stay set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ViewManager = null;
                _onError = null;
            }
            base.Dispose(disposing);
        }
    }
}
