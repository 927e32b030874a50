// Stand-in for the DevExpress class DevExpress.Mvvm.DelegateCommand.
using System;
using System.Windows.Input;

namespace DevExpress.Mvvm {
	public class DelegateCommand<T> : ICommand<T> {
		readonly Action<T> execute;
		readonly Func<T, bool> canExecute;
		public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null) {
		}
		public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod) {
			execute = executeMethod;
			canExecute = canExecuteMethod;
		}
		public event EventHandler CanExecuteChanged {
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}
		public bool CanExecute(T parameter) {
			return canExecute == null || canExecute(parameter);
		}
		public void Execute(T parameter) {
			if(CanExecute(parameter))
				execute(parameter);
		}
		public void RaiseCanExecuteChanged() {
			CommandManager.InvalidateRequerySuggested();
		}
		bool ICommand.CanExecute(object parameter) {
			return CanExecute(parameter == null ? default(T) : (T)parameter);
		}
		void ICommand.Execute(object parameter) {
			Execute(parameter == null ? default(T) : (T)parameter);
		}
	}

	public class DelegateCommand : DelegateCommand<object> {
		public DelegateCommand(Action executeMethod) : this(executeMethod, null) {
		}
		public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
			: base(x => executeMethod(), canExecuteMethod == null ? null : new Func<object, bool>(x => canExecuteMethod())) {
		}
	}
}
