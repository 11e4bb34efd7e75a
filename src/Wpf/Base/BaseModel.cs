using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Base of the screens' models: change notification, and operations run off the UI thread
    /// while the screen shows that it is loading.
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged, IDisposable
    {
        private int _loadingOperations;
        private string _loadingMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseViewModel ViewModel { get; internal set; }

        public bool IsLoading => _loadingOperations > 0;

        public string LoadingMessage
        {
            get => _loadingMessage;
            private set
            {
                _loadingMessage = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs the action on a worker thread; the screen shows the loading state until it ends, and
        /// its loading message is cleared then.
        /// </summary>
        protected void RunLoadingOperation(Action action)
        {
            Interlocked.Increment(ref _loadingOperations);
            OnPropertyChanged(nameof(IsLoading));

            Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e, "A loading operation failed: {ErrorMessage}", e.Message);
                }
                finally
                {
                    if (Interlocked.Decrement(ref _loadingOperations) == 0)
                    {
                        ClearLoadingMessage();
                    }
                    OnPropertyChanged(nameof(IsLoading));
                }
            });
        }

        protected void SetLoadingMessage(string message) => LoadingMessage = message;

        protected void ClearLoadingMessage() => LoadingMessage = string.Empty;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                PropertyChanged = null;
                ViewModel = null;
            }
        }
    }
}
