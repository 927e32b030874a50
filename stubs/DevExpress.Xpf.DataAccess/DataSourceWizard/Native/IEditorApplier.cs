// Stand-in for the DevExpress interface DevExpress.Xpf.DataAccess.DataSourceWizard.Native.IEditorApplier.
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	public interface IEditorApplier<T> {
		void Apply();
		void Connect(T editor);
		void Destroy();
	}
}
