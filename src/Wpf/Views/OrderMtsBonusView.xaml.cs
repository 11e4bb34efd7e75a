/*
 * Builds the order MTS bonus window with a barcode scanner whose scans go to the model. The
 * constructor loads the XAML and then sets the language dictionary. Generator creates view, model
 * and view model, attaches the scanner to the view, and hands all three to MvvmFactory.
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
    public partial class OrderMtsBonusView : Window
    {
        /// <summary>
        /// The private setter means only Generator assigns this. A view made by the constructor
        /// alone has no scanner.
        /// </summary>
        public BarcodeScanner BarcodeScanner { get; private set; }

        public OrderMtsBonusView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// The scanner is created from the view and model.OnBarcodeScanned before the window is
        /// built. A null operationService becomes PluginContext.Operations.
        /// </summary>
        public static Window Generator(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService = null)
        {
            var view = new OrderMtsBonusView();
            var model = new OrderMtsBonusModel(orderGuid, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new OrderMtsBonusViewModel();

            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
