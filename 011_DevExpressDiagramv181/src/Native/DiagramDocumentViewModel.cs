/*
 * Adapts a DiagramDocumentPaginator to the viewer's IDocument by creating one DiagramPageViewModel
 * per paginator page, numbered from 0 and all sharing the paginator's page margin. The document
 * always reports itself as loaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using DevExpress.Mvvm;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.Diagram.Native {
	public class DiagramDocumentViewModel: BindableBase, DevExpress.Xpf.DocumentViewer.IDocument {
		ObservableCollection<DiagramPageViewModel> pages;
		bool DevExpress.Xpf.DocumentViewer.IDocument.IsLoaded { get { return true; } }
		public IEnumerable<IPage> Pages { get { return pages; } }
		internal DiagramDocumentViewModel(DiagramDocumentPaginator paginator) {
			var collection = new ObservableCollection<DiagramPageViewModel>();
			int i = 0;
			foreach (var page in paginator.Pages) {
				collection.Add(new DiagramPageViewModel(paginator, i++, paginator.PageMargin));
			}
			pages = collection;
		}
	}
}
