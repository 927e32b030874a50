// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.Native.Editors.IMasterDetailEditorViewModel.
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public interface IMasterDetailEditorViewModel : IMasterDetailView, IMasterDetailPresenterView {
		void Apply(CancelEventArgs e);
		void Close();
	}
}
