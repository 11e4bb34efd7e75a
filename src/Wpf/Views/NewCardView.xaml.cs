/*
 * Builds the new-card window. The constructor loads the XAML before setting the language
 * dictionary. Generator wires a new view, a fresh view model and a model holding the order id,
 * view manager, error callback and operation service through MvvmFactory.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Views
{
    public partial class NewCardView : Window
    {
        public NewCardView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// A null or omitted operationService becomes PluginContext.Operations, and a null order id
        /// reaches the model as is.
        /// </summary>
        public static Window Generator(Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService = null)
        {
            Window view = new NewCardView();
            var model = new NewCardModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new NewCardViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
