/*
 * ICommand that delegates Execute to an action and CanExecute to an optional predicate, with an
 * optional caption. Listeners are told to requery through WPF's CommandManager and through
 * RaiseCanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI
{
    public sealed class RelayCommand : ICommand
    {
        private readonly Action<object> action;
        private readonly Predicate<object> canExecute;
        private event EventHandler canExecuteChanged;

        public RelayCommand(Action<object> action, Predicate<object> canExecute = null, string text = null)
        {
            this.action = action ?? throw new ArgumentNullException(nameof(action));
            this.canExecute = canExecute;
            Text = text;
        }

        /// <summary>
        /// Die Beschriftung des Befehls.
        /// </summary>
        public string Text { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Each subscriber goes into both events, so it is refreshed on WPF's global
                // requery and also when RaiseCanExecuteChanged is called explicitly.
                CommandManager.RequerySuggested += value;
                canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                canExecuteChanged -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command can always execute.
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            action(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
