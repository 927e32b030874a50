// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.Native.Editors.IExternalParameterEditorDialogAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public interface IExternalParameterEditorDialogAccessor {
		void DoWithService(Action<IDialogService> action);
	}
}
