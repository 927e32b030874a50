/*
 * Presents one page wrapper in the diagram preview. The DiagramPageViewModel that
 * DocumentViewerItemsControl assigns is kept in the Page dependency property, which defaults to
 * null. Each item gets a PageControlItem container, and the control itself never takes focus.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Utils;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.Diagram.Native {
	public class PageControl : DevExpress.Xpf.DocumentViewer.PageControl {
		public static readonly DependencyProperty PageProperty = DependencyPropertyManager.Register(
			"Page", typeof(DiagramPageViewModel), typeof(PageControl), new FrameworkPropertyMetadata(null));
		public DiagramPageViewModel Page {
			get { return (DiagramPageViewModel)GetValue(PageProperty); }
			set { SetValue(PageProperty, value); }
		}
		static PageControl() { }
		public PageControl() {
			DefaultStyleKey = typeof(PageControl);
			Focusable = false;
		}
		protected override DependencyObject GetContainerForItemOverride() {
			return new PageControlItem();
		}
		protected override bool IsItemItsOwnContainerOverride(object item) {
			return item is PageControlItem;
		}
		protected override void OnRender(DrawingContext drawingContext) {
			base.OnRender(drawingContext);
		}
	}
}
