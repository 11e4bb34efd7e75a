/*
 * Builds the window for checking point-of-sale data. The constructor loads the XAML before setting
 * the language dictionary on the window. Generator pairs a new view with a model built from the
 * given address and a fresh view model through MvvmFactory.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models.Config;
using Plugin.SailPlay.App.Wpf.ViewModels.Config;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Views.Config
{
    public partial class CheckingPointSaleDataView : Window
    {
        public CheckingPointSaleDataView()
        {
            InitializeComponent();

            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// Only the model receives the address; the view and view model take no arguments.
        /// </summary>
        public static Window Generator(string address)
        {
            var view = new CheckingPointSaleDataView();
            var model = new CheckingPointSaleDataModel(address);
            var viewModel = new CheckingPointSaleDataViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
