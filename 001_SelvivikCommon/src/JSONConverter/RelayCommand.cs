/*
 * Adapts a typed action and an optional predicate to the WPF ICommand. Both receive the parameter
 * cast to T. CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so WPF asks
 * CanExecute again on its own.
 */
using System;
using System.Windows.Input;

namespace Selvivik.Common.JSONConverter
{
    /// <summary>A command that passes its parameter, as T, to the given action.</summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always run. A parameter that is not a T makes this
            // cast throw, and the cast in Execute as well.
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }
}
