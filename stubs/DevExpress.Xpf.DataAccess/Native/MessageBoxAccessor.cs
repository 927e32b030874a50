// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.MessageBoxAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native {
	public class MessageBoxAccessor : ServiceAccessorBase<IMessageBoxService>, IMessageBoxAccessor {
		public MessageBoxAccessor(Action<Action<IMessageBoxService>> accessServiceAction) : base(accessServiceAction) {
		}
	}
}
