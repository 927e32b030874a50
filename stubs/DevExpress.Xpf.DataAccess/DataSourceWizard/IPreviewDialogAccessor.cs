// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.DataSourceWizard.IPreviewDialogAccessor.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	public interface IPreviewDialogAccessor {
		void DoWithService(Action<IDialogService> action);
	}
}
