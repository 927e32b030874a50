// Stand-in for the DevExpress interface DevExpress.Mvvm.IOpenFileDialogService.
using System.IO;

namespace DevExpress.Mvvm {
	public interface IOpenFileDialogService {
		string Filter { get; set; }
		IFileInfo File { get; }
		bool ShowDialog();
	}
}
