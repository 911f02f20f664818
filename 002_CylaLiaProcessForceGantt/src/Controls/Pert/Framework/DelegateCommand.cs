/*
 * Wraps a typed action and an optional predicate as a WPF ICommand, casting the untyped command
 * parameter to T before calling either. Without a predicate the command always reports itself
 * executable, and CanExecuteChanged subscribers are not attached to
 * CommandManager.RequerySuggested, so the enabled state is never re-queried.
 */
namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Framework
{
    using System;
    using System.Windows.Input;

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _Execute;

        private readonly Predicate<T> _CanExecute;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Predicate<T> canExecute)
            : this(execute, canExecute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Predicate<T> canExecute, string label)
        {
            _Execute = execute;
            _CanExecute = canExecute;
            this.Label = label;
        }

        public string Label { get; set; }

        public void Execute(object parameter)
        {
            // The cast throws when the parameter is not a T.
            _Execute((T)parameter);
        }

        public bool CanExecute(object parameter)
        {
            return (_CanExecute == null) || _CanExecute((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_CanExecute != null)
                {
                    // RequerySuggested makes WPF ask CanExecute again after its own input and
                    // focus events.
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (_CanExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }
    }
}
