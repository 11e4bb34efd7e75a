/*
 * Window for a guest profile, created from a phone number and an optional order id. Generator
 * localizes the view through its constructor, builds the model and view model, and lets
 * MvvmFactory combine them. Unlike the other views, it attaches no barcode scanner.
 */
using System;
using System.Windows;

using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;

using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    public partial class GuestProfileView : Window
    {
        public GuestProfileView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        public static Window Generator(string phone, Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            Window view = new GuestProfileView();
            // orderId may be null, and a null operationService is replaced by
            // PluginContext.Operations.
            var model = new GuestProfileModel(phone, orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new GuestProfileViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
