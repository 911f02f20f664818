using System;
using System.Windows.Input;

namespace CylaLia.ProcessForce.Gantt.UI.Base
{
    /// <summary>
    /// Delegate Command is the standard implementation of the  System.Windows.Input.ICommand interface.
    /// </summary>
    public class BaseCommand : ICommand
    {
        /// <summary>
        /// The _can execute
        /// </summary>
        private readonly Predicate<object> _canExecute;
        /// <summary>
        /// The _execute action
        /// </summary>
        private readonly Action<object> _executeAction;
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCommand" /> class.
        /// </summary>
        /// <param name="action">The action.</param>
        public BaseCommand(Action<object> action)
            : this(null, action)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCommand" /> class.
        /// </summary>
        /// <param name="canExecute">The can execute.</param>
        /// <param name="action">The action.</param>
        public BaseCommand(Predicate<object> canExecute, Action<object> action)
        {
            // A null canExecute means the command is always enabled, and a null action makes
            // Execute do nothing.
            _canExecute = canExecute;
            _executeAction = action;
        }
        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">The parameter passed to the can execute predicate.</param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable.
            return _canExecute == null || _canExecute(parameter);
        }
        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Hooks into CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own
            // input events, and there is no manual raise method.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">The parameter passed to the action.</param>
        public void Execute(object parameter)
        {
            if (_executeAction != null)
            {
                _executeAction(parameter);
            }
        }
    }
}
