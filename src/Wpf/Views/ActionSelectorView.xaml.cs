/*
 * Window for choosing an action on an order. The constructor loads the XAML and applies the
 * localized resource dictionary. Generator builds the view, its model and its view model, attaches
 * a barcode scanner to the view that forwards scans to the model, and lets MvvmFactory assemble
 * the window.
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
    public partial class ActionSelectorView : Window
    {
        /// <summary>
        /// Assigned only by Generator, so a view created with the plain constructor has no scanner.
        /// </summary>
        public BarcodeScanner BarcodeScanner { get; private set; }

        public ActionSelectorView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            var view = new ActionSelectorView();
            // A null operationService falls back to PluginContext.Operations.
            var model = new ActionSelectorModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new ActionSelectorViewModel();

            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
