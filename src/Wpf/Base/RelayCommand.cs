/*
 * ICommand wrappers over delegates. Execute calls the action, and CanExecute calls the predicate
 * or answers true when there is none. The generic form casts the parameter to T before calling its
 * typed delegates.
 */
using System;
using System.Windows.Input;

namespace Plugin.SailPlay.App.Wpf.Base
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>Asked again on the UI's own triggers and on <see cref="RaiseCanExecuteChanged"/>.</summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to WPF's CommandManager.RequerySuggested, which holds them
            // weakly. The command keeps no list of its own, and RaiseCanExecuteChanged makes the
            // manager requery every command.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);

        public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
    }

    public class RelayCommand<T> : RelayCommand
    {
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(parameter => execute((T)parameter), canExecute == null ? null : new Func<object, bool>(parameter => canExecute((T)parameter)))
        {
        }
    }
}
