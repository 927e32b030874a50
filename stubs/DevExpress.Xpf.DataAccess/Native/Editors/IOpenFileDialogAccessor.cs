// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.Native.Editors.IOpenFileDialogAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public interface IOpenFileDialogAccessor {
		void DoWithService(Action<IOpenFileDialogService> action);
	}
}
