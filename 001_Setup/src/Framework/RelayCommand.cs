/*
 * Wraps an action and an optional predicate as an ICommand for WPF bindings.
 */
using System;
using System.Windows.Input;

namespace Jalbebex.Deployment.Installer.Framework
{
    public sealed class RelayCommand : ICommand
    {
        private readonly Action<object> action;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> action, Predicate<object> canExecute = null)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Forwarded to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on its own
        /// triggers and the command never raises this event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable.
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            action(parameter);
        }
    }
}
