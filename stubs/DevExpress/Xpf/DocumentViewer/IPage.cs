// Stand-in for the DevExpress interface DevExpress.Xpf.DocumentViewer.IPage.
using System.Windows;

namespace DevExpress.Xpf.DocumentViewer {
	public interface IPage {
		bool IsLoading { get; }
		Thickness Margin { get; }
		int PageIndex { get; }
		Size PageSize { get; }
	}
}
