// Stand-in for the DevExpress interface DevExpress.Mvvm.ICurrentWindowService.
using DevExpress.Mvvm.Native;

namespace DevExpress.Mvvm {
	public interface ICurrentWindowService {
		void Close();
		void Activate();
	}
}
