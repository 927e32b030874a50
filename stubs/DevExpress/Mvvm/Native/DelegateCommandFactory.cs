// Stand-in for the DevExpress class DevExpress.Mvvm.Native.DelegateCommandFactory.
using System;

namespace DevExpress.Mvvm.Native {
	public static class DelegateCommandFactory {
		public static DelegateCommand Create(Action executeMethod) {
			return new DelegateCommand(executeMethod);
		}
		/// <summary>
		/// useCommandManager is dropped in this and each overload that takes it, unlike DevExpress,
		/// which passes it on to decide whether CanExecuteChanged follows CommandManager.
		/// </summary>
		public static DelegateCommand Create(Action executeMethod, bool useCommandManager) {
			return new DelegateCommand(executeMethod);
		}
		public static DelegateCommand Create(Action executeMethod, Func<bool> canExecuteMethod) {
			return new DelegateCommand(executeMethod, canExecuteMethod);
		}
		public static DelegateCommand Create(Action executeMethod, Func<bool> canExecuteMethod, bool useCommandManager) {
			return new DelegateCommand(executeMethod, canExecuteMethod);
		}
		public static DelegateCommand<T> Create<T>(Action<T> executeMethod) {
			return new DelegateCommand<T>(executeMethod);
		}
		public static DelegateCommand<T> Create<T>(Action<T> executeMethod, bool useCommandManager) {
			return new DelegateCommand<T>(executeMethod);
		}
		public static DelegateCommand<T> Create<T>(Action<T> executeMethod, Func<T, bool> canExecuteMethod) {
			return new DelegateCommand<T>(executeMethod, canExecuteMethod);
		}
		public static DelegateCommand<T> Create<T>(Action<T> executeMethod, Func<T, bool> canExecuteMethod, bool useCommandManager) {
			return new DelegateCommand<T>(executeMethod, canExecuteMethod);
		}
	}
}
