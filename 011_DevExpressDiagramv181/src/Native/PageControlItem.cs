/*
 * Draws one preview page by painting the DocumentPage visual of its DiagramPageViewModel, clipped
 * to the visible size, through a VisualBrush stretched over the item. When Pen is set, a frame at
 * the print margins is painted over it the same way. Both brushes are built in OnApplyTemplate
 * from the DataContext. The item's Margin follows the page's IPage.Margin, or is zero when there
 * is no page.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.Diagram.Native {
	public class PageControlItem : DevExpress.Xpf.DocumentViewer.PageControlItem {
		public static readonly DependencyProperty PenProperty = DependencyProperty.Register("Pen",
			typeof(Pen), typeof(PageControlItem), new PropertyMetadata(null));
		VisualBrush contentBrush;
		VisualBrush frameBrush;
		DiagramPageViewModel viewModel;
		public Pen Pen {
			get { return (Pen)GetValue(PenProperty); }
			set { SetValue(PenProperty, value); }
		}
		public PageControlItem() {
			DefaultStyleKey = typeof(PageControlItem);
		}
		protected override void OnIsCoverPageChanged(bool newValue) {
			UpdateMargin((DataContext != null) ? ((IPage)DataContext).Margin : new Thickness(0));
		}
		protected override void OnPositionChanged(PageControlItemPosition newValue) {
			UpdateMargin((DataContext != null) ? ((IPage)DataContext).Margin : new Thickness(0));
		}
		protected override void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			var page = e.NewValue as IPage;
			UpdateMargin((page != null) ? page.Margin : new Thickness(0));
		}
		protected override void OnRender(DrawingContext drawingContext) {
			drawingContext.DrawRectangle(contentBrush, null, new Rect(new Size(ActualWidth, ActualHeight)));
			if (frameBrush != null) {
				drawingContext.DrawRectangle(frameBrush, null, new Rect(new Size(ActualWidth, ActualHeight)));
			}
			base.OnRender(drawingContext);
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			if (DataContext != null) {
				viewModel = (DiagramPageViewModel)DataContext;
				CreateVisualBrush();
				CreateFrameBrush();
			}
		}
		void UpdateMargin(Thickness margin) {
			Margin = margin;
		}
		void CreateFrameBrush() {
			if (Pen == null) {
				return;
			}
			DrawingVisual visual = new DrawingVisual();
			// The frame is the visible area minus the print margins: 800 x 600 with 20 on each
			// side gives a rectangle at (20, 20) sized 760 x 560.
			Rect frame = new Rect(viewModel.PrintMargin.Left, viewModel.PrintMargin.Top,
				viewModel.VisibleSize.Width - viewModel.PrintMargin.Left - viewModel.PrintMargin.Right,
				viewModel.VisibleSize.Height - viewModel.PrintMargin.Top - viewModel.PrintMargin.Bottom);
			using(DrawingContext drawingContext = visual.RenderOpen()) {
				// This invisible rectangle spans the whole visible size, so the visual's bounds
				// match the page and the stretched brush keeps the frame in line with the content.
				drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.Transparent, 1), new Rect(viewModel.VisibleSize));
				drawingContext.DrawRectangle(Brushes.Transparent, Pen, frame);
			}
			frameBrush = new VisualBrush(visual);
		}
		void CreateVisualBrush() {
			var contentBox = (DrawingVisual)viewModel.DocumentPage.Visual;
			// Clipping to the visible size keeps anything drawn past the page edge out of the
			// brush.
			contentBox.Clip = new RectangleGeometry(new Rect(viewModel.VisibleSize));
			contentBrush = new VisualBrush(contentBox);
		}
	}
}
