/*
 * Builds the order promocode window with a barcode scanner whose scans go to the model. The
 * constructor loads the XAML and then sets the language dictionary. Generator creates view, model
 * and view model, attaches the scanner to the view, and returns the window MvvmFactory builds.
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
    public partial class OrderPromocodeView : Window
    {
        /// <summary>
        /// The private setter means only Generator assigns this. A view made with the constructor
        /// alone has no scanner.
        /// </summary>
        public BarcodeScanner BarcodeScanner { get; private set; }

        public OrderPromocodeView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// The scanner is attached with the view and model.OnBarcodeScanned before MvvmFactory
        /// builds the window. A null operationService falls back to PluginContext.Operations.
        /// </summary>
        public static Window Generator(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService = null)
        {
            var view = new OrderPromocodeView();
            var model = new OrderPromocodeModel(orderGuid, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new OrderPromocodeViewModel();

            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
