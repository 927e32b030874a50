/*
 * Describes one page of a paginated diagram for the document viewer. Page size and visible size
 * both equal the paginator's page size, the DocumentPage is fetched from the paginator once in the
 * constructor, and the print margin is kept as given.
 */
using System.Windows;
using System.Windows.Documents;
using DevExpress.Mvvm;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.Diagram.Native {
	public class DiagramPageViewModel : BindableBase, IPage {
		readonly int pageIndex;
		readonly Size pageSize;
		readonly Size visibleSize;
		readonly DocumentPage documentPage;
		readonly Thickness printMargin;
		/// <summary>
		/// On-screen spacing of 10 on each side of every page, unrelated to PrintMargin.
		/// </summary>
		static int pageMargin = 10;
		bool IPage.IsLoading { get { return false; } }
		Thickness IPage.Margin { get { return new Thickness(pageMargin); } }
		int IPage.PageIndex { get { return pageIndex; } }
		Size IPage.PageSize { get { return pageSize; } }
		public Size VisibleSize { get { return visibleSize; } }
		public DocumentPage DocumentPage { get { return documentPage; } }
		public Thickness PrintMargin { get { return printMargin; } }
		internal DiagramPageViewModel(DiagramDocumentPaginator paginator, int pageIndex, Thickness margin) {
			this.pageIndex = pageIndex;
			pageSize = paginator.PageSize;
			visibleSize = paginator.PageSize;
			documentPage = paginator.GetPage(this.pageIndex);
			printMargin = margin;
		}
	}
}
