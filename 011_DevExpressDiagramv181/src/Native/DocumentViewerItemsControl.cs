/*
 * Lists the preview's pages, giving each PageWrapper item its own PageControl, whose Page is the
 * wrapper's first page as a DiagramPageViewModel and whose DataContext is the wrapper itself.
 */
using System.Linq;
using System.Windows;

namespace DevExpress.Xpf.Diagram.Native {
	public class DocumentViewerItemsControl : DevExpress.Xpf.DocumentViewer.DocumentViewerItemsControl {
		public DocumentViewerItemsControl() {
			DefaultStyleKey = typeof(DocumentViewerItemsControl);
		}
		protected override DependencyObject GetContainerForItemOverride() {
			return new PageControl();
		}
		protected override bool IsItemItsOwnContainerOverride(object item) {
			return item is PageControl;
		}
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
			var container = (PageControl)element;
			var page = item as DevExpress.Xpf.DocumentViewer.PageWrapper;
			if (container == null) {
				return;
			}
			// Only the first page of a wrapper is used, and the as-cast leaves Page null for pages
			// of other types.
			container.Page = page.Pages.First() as DiagramPageViewModel;
			container.DataContext = page;
		}
	}
}
