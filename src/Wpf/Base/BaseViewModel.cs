/*
 * View model base that mirrors one model. Setting Model unhooks the old model's PropertyChanged,
 * hooks the new one and points its ViewModel back here. Each model change is then raised again
 * from this view model under the same property name. IsLoading and LoadingMessage read through to
 * the model, so bindings to them refresh from those relayed events. Dispose unhooks and disposes
 * the model and drops the window.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Base of the screens' view models: holds the model and the window, and passes the model's
    /// property changes on under the same names.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        private BaseModel _model;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseModel Model
        {
            get => _model;
            protected internal set
            {
                if (_model != null)
                {
                    _model.PropertyChanged -= OnModelPropertyChanged;
                }
                _model = value;
                if (_model != null)
                {
                    _model.ViewModel = this;
                    _model.PropertyChanged += OnModelPropertyChanged;
                }
                // An empty property name tells WPF bindings that all properties may have changed,
                // since every model-backed one now reads the new model.
                OnPropertyChanged(string.Empty);
            }
        }

        public Window Window { get; internal set; }

        /// <summary>
        /// With no model, the screen is not loading and has no message.
        /// </summary>
        public bool IsLoading => Model?.IsLoading ?? false;

        public string LoadingMessage => Model?.LoadingMessage;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This can run on a worker thread, because BaseModel raises IsLoading and LoadingMessage
        /// from inside Task.Run.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e) => OnPropertyChanged(e.PropertyName);

        public void Dispose()
        {
            if (_model != null)
            {
                _model.PropertyChanged -= OnModelPropertyChanged;
                _model.Dispose();
                _model = null;
            }
            Window = null;
        }
    }
}
