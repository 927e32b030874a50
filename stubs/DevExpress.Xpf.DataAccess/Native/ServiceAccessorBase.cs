// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.ServiceAccessorBase.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native {
	public abstract class ServiceAccessorBase<TService> {
		readonly Action<Action<TService>> accessServiceAction;
		protected ServiceAccessorBase(Action<Action<TService>> accessServiceAction) {
			this.accessServiceAction = accessServiceAction;
		}
		public void DoWithService(Action<TService> action) {
			accessServiceAction(action);
		}
	}
}
