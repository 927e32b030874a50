// Stand-in for the DevExpress class DevExpress.Mvvm.ViewModelBase.
using System;
using System.Linq.Expressions;
using DevExpress.Mvvm.Native;

namespace DevExpress.Mvvm {
	public abstract class ViewModelBase : BindableBase {
		readonly System.Collections.Generic.Dictionary<Type, object> services = new System.Collections.Generic.Dictionary<Type, object>();
		public void RegisterService<T>(T service) where T : class {
			services[typeof(T)] = service;
		}
		/// <summary>
		/// Ignores the expression and requeries every command, unlike DevExpress, which notifies
		/// only the named command.
		/// </summary>
		protected void RaiseCanExecuteChanged(Expression<Action> commandMethodExpression) {
			System.Windows.Input.CommandManager.InvalidateRequerySuggested();
		}
		protected T GetService<T>() where T : class {
			object service;
			return services.TryGetValue(typeof(T), out service) ? (T)service : null;
		}
	}
}
