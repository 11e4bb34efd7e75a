/*
 * Builds the MTS Premium configuration window. The constructor loads the XAML first and then sets
 * the language dictionary on it. Generator creates the view, a model holding the supplied view
 * manager and a fresh view model, and returns the window MvvmFactory makes from them.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models.Config;
using Plugin.SailPlay.App.Wpf.ViewModels.Config;
using Resto.Front.Api.UI;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Views.Config
{
    public partial class MtsPremiumConfiguratorView : Window
    {
        public MtsPremiumConfiguratorView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// The view manager goes only to the model, not to the view or view model.
        /// </summary>
        public static Window Generator(IViewManager viewManager)
        {
            var view = new MtsPremiumConfiguratorView();
            var model = new MtsPremiumConfiguratorModel(viewManager);
            var viewModel = new MtsPremiumConfiguratorViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
