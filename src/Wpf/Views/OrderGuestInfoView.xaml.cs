/*
 * Builds the order guest-info window and attaches a barcode scanner whose scans go to the model.
 * The constructor loads the XAML and then sets the language dictionary. Generator creates view,
 * model and view model, hooks the scanner to the view, and returns the window MvvmFactory makes.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Helpers;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Views
{
    public partial class OrderGuestInfoView : Window
    {
        /// <summary>
        /// Only Generator assigns this, because of the private setter. A view made with the plain
        /// constructor has none.
        /// </summary>
        public BarcodeScanner BarcodeScanner { get; private set; }

        public OrderGuestInfoView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// The scanner is attached before the window is built, passing the view and
        /// model.OnBarcodeScanned. operationService falls back to PluginContext.Operations when
        /// null.
        /// </summary>
        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService = null)
        {
            var view = new OrderGuestInfoView();
            var model = new OrderGuestInfoModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new OrderGuestInfoViewModel();

            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
