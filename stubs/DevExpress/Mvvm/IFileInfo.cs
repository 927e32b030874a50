// Stand-in for the DevExpress interface DevExpress.Mvvm.IFileInfo.
namespace DevExpress.Mvvm {
	public interface IFileInfo {
		string DirectoryName { get; }
		string Name { get; }
	}
}
