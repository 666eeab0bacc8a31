/*
 * Provides an ICommand that forwards Execute and CanExecute to delegates supplied at construction.
 * RelayCommandParameter only wraps one object in its public Data field.
 */
using System;
using System.Windows.Input;

namespace Jalsalio.UI.UserControls
{
    public class RelayCommandParameter
    {
        public object Data;
        public RelayCommandParameter(object data)
        {
            Data = data;
        }
    }

    public class RelayCommand : ICommand
    {
        private Action<object> _execute;
        private Func<object, bool> _canExecute;

        public event EventHandler CanExecuteChanged
        {
            // Handlers attach to CommandManager.RequerySuggested, so WPF raises them whenever it
            // re-evaluates commands; this class never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate supplied, the command is always executable.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
