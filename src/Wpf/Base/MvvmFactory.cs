using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Base
{
    public static class MvvmFactory
    {
        /// <summary>
        /// Joins the model, the view model and the window; the two are disposed when the window
        /// closes.
        /// </summary>
        public static Window CreateWindow(BaseModel model, BaseViewModel viewModel, Window view)
        {
            viewModel.Model = model;
            viewModel.Window = view;
            view.DataContext = viewModel;
            view.Closed += (sender, args) => viewModel.Dispose();
            return view;
        }
    }
}
