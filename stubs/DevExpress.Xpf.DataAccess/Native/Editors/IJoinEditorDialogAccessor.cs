// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.Native.Editors.IJoinEditorDialogAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public interface IJoinEditorDialogAccessor {
		void DoWithService(Action<IDialogService> action);
	}
}
