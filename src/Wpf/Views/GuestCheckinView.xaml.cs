/*
 * Window for checking a guest in on an order, built the same way as the action selector. It is
 * localized on construction, then Generator assembles it from a model, a view model and the view,
 * with a barcode scanner on the view passing scans to the model.
 */
using System;
using System.Windows;

using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Helpers;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;

using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    public partial class GuestCheckinView : Window
    {
        public BarcodeScanner BarcodeScanner { get; private set; }

        public GuestCheckinView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            var view = new GuestCheckinView();
            // A null operationService is replaced by PluginContext.Operations.
            var model = new GuestCheckinModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new GuestCheckinViewModel();

            // The scanner is attached before MvvmFactory builds the window, so scans reach the
            // model from the start.
            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
