// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.Native.Editors.IExpressionEditorDialogAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public interface IExpressionEditorDialogAccessor {
		void DoWithService(Action<IDialogService> action);
	}
}
