// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.DataSourceWizard.Native.IFilterStringEditorDialogAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	public interface IFilterStringEditorDialogAccessor {
		void DoWithService(Action<IDialogService> action);
	}
}
