/*
 * Builds the guest registration window. The constructor loads the XAML before setting the language
 * dictionary. Generator creates the view, the view model and a model carrying the order id, view
 * manager, error callback and operation service, and returns the window MvvmFactory builds from
 * them.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace Plugin.SailPlay.App.Wpf.Views
{
    public partial class GuestRegistrationView : Window
    {
        public GuestRegistrationView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// When operationService is omitted or null it falls back to PluginContext.Operations. The
        /// order id may be null and is passed to the model unchanged.
        /// </summary>
        public static Window Generator(Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService = null)
        {
            Window view = new GuestRegistrationView();
            var model = new GuestRegistrationModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new GuestRegistrationViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
