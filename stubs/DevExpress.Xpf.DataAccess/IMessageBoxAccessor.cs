// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.IMessageBoxAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess {
	public interface IMessageBoxAccessor {
		void DoWithService(Action<IMessageBoxService> action);
	}
}
