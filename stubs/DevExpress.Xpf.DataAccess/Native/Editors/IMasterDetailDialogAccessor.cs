// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.Native.Editors.IMasterDetailDialogAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public interface IMasterDetailDialogAccessor {
		void DoWithService(Action<IDialogService> action);
	}
}
