// Stand-in for the Awesome.Iiko.ViewSession library (not served by any registry here): shows one
// plug-in window at a time on its own WPF dispatcher thread, closing the one before.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Awesome.Iiko.ViewSession.Enums;

namespace Awesome.Iiko.ViewSession.Enums
{
    public enum ProcessAttachingType
    {
        None
    }
}

namespace Awesome.Iiko.ViewSession
{
    public interface IViewSession
    {
        Window CurrentView { get; }
        void ShowView(Func<Window> viewGenerator);
        void Close();
    }

    public class ViewSession : IViewSession
    {
        private readonly object _sync = new object();
        private readonly ProcessAttachingType _attachingType;
        private Dispatcher _dispatcher;

        public ViewSession(ProcessAttachingType attachingType)
        {
            _attachingType = attachingType;
        }

        public Window CurrentView { get; private set; }

        public void ShowView(Func<Window> viewGenerator)
        {
            GetDispatcher().Invoke(() =>
            {
                var previous = CurrentView;
                CurrentView = viewGenerator();
                CurrentView.Closed += (sender, args) =>
                {
                    if (ReferenceEquals(CurrentView, sender))
                        CurrentView = null;
                };
                previous?.Close();
                CurrentView.Show();
                CurrentView.Activate();
            });
        }

        public void Close()
        {
            GetDispatcher().Invoke(() => CurrentView?.Close());
        }

        private Dispatcher GetDispatcher()
        {
            lock (_sync)
            {
                if (_dispatcher != null)
                    return _dispatcher;
                var ready = new ManualResetEventSlim();
                var thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    ready.Set();
                    Dispatcher.Run();
                })
                { IsBackground = true, Name = $"ViewSession ({_attachingType})" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
                return _dispatcher;
            }
        }
    }
}
