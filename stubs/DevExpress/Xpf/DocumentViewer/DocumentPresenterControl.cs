// Stand-in for the DevExpress class DevExpress.Xpf.DocumentViewer.DocumentPresenterControl.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace DevExpress.Xpf.DocumentViewer {
	public class DocumentPresenterControl : Control {
		public DocumentPresenterControl() {
			Pages = new ObservableCollection<PageWrapper>();
		}
		public int ColumnsCount { get; set; } = 1;
		public ObservableCollection<PageWrapper> Pages { get; private set; }
		public void UpdatePages(IDocument document) {
			Pages.Clear();
			if(document != null)
				foreach(var page in document.Pages)
					Pages.Add(new PageWrapper(new[] { page }));
		}
	}
}
