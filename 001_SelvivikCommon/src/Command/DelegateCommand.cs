/*
 * Wraps delegates as WPF commands: Execute calls the stored action, and CanExecute asks the
 * optional check, answering true when none was given. CanExecuteChanged passes its subscribers
 * straight to CommandManager.RequerySuggested, so WPF asks CanExecute again whenever it requeries,
 * and RaiseCanExecuteChanged forces such a requery. The generic form casts the object parameter to
 * T before calling either delegate.
 */
using System;
using System.Windows.Input;

namespace Selvivik.Common.Command
{
    /// <summary>A command that runs the given action, when the optional check allows it.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Wraps the parameterless delegates so that they ignore the command parameter; a null
        /// check passed on as null stays null, so CanExecute then answers true.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : this(o => execute(), canExecute == null ? (Func<object, bool>)null : o => canExecute())
        {
            // The wrapping lambda is never null, so the chained constructor cannot catch a null
            // action; this check catches it after the chaining.
            if (execute == null)
                throw new ArgumentNullException("execute");
        }

        public event EventHandler CanExecuteChanged
        {
            // The command keeps no handler list of its own, so only a CommandManager requery
            // raises this event.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        public void Execute()
        {
            Execute(null);
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>A command whose parameter is of type T.</summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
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
            return canExecute == null || canExecute(Cast(parameter));
        }

        void ICommand.Execute(object parameter)
        {
            execute(Cast(parameter));
        }

        public void Execute(T parameter)
        {
            execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Null becomes default(T), e.g. 0 for int; a non-null value of another type throws
        /// InvalidCastException, in CanExecute as well as Execute.
        /// </summary>
        private static T Cast(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }
}
