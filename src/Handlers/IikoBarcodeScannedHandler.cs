using System;
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// A barcode scanned on an order goes to the plug-in; the answer tells the host whether the
    /// plug-in took it.
    /// </summary>
    public sealed class IikoBarcodeScannedHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public IikoBarcodeScannedHandler()
        {
            _subscription = PluginContext.Notifications.SubscribeOnBarcodeScanned(OnBarcodeScanned);
        }

        private bool OnBarcodeScanned(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            try
            {
                return BarcodeScannedHelper.OnBarcodeScanned(barcode, order, operationService, viewManager);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to process barcode {Barcode}: {ErrorMessage}", barcode, e.Message);
                return false;
            }
        }

        public void Dispose() => _subscription?.Dispose();
    }
}
