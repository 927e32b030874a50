/*
 * Renders a miniature map of a DiagramControl and lets the user pan and zoom it. The map shows the
 * page background, a VisualBrush of the diagram's root item, and two template frames marking the
 * visible client area and a drag preview. A mouse press captures a start state in PanZoomHelper
 * terms. Moves ask the helper for a new client area and apply it to the diagram's offset and zoom.
 * Release completes the action, and Ctrl+wheel zooms directly. UpdateDiagram attaches the diagram;
 * its zoom, canvas-bounds and scroll events then trigger redraws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Diagram.Native;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Diagram;
using Windows = System.Windows;

namespace DevExpress.Xpf.Diagram {
	[TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
	[TemplatePart(Name = "PART_ClientFramePresenter", Type = typeof(PanAndZoomClientFramePresenter))]
	[TemplatePart(Name = "PART_PreviewFramePresenter", Type = typeof(PanAndZoomPreviewFramePresenter))]
	public partial class PanAndZoomDiagramPresenter : Control<PanAndZoomDiagramPresenter> {
		const string PART_Canvas = "PART_Canvas";
		const string PART_ClientFramePresenter = "PART_ClientFramePresenter";
		const string PART_PreviewFramePresenter = "PART_PreviewFramePresenter";
		/// <summary>
		/// Bounds of the drag-preview frame; Rect.Empty hides it. The helper's callback sets it
		/// during a drag, and mouse up resets it.
		/// </summary>
		Rect previewFrameBounds = Rect.Empty;
		Canvas canvas;
		PanAndZoomClientFramePresenter clientFramePresenter;
		PanAndZoomPreviewFramePresenter previewFramePresenter;
		DiagramControl diagram;
		VisualBrush contentBrush;
		/// <summary>
		/// Filled at mouse down and read by every later move and the release, so a gesture is
		/// always measured against its starting point.
		/// </summary>
		PanZoomState StartState;
		/// <summary>
		/// IsPressed with no DragStarted counts as a click on release.
		/// </summary>
		bool IsPressed;
		bool DragStarted;
		public PanAndZoomDiagramPresenter() {
			// The map draws a scaled-down VisualBrush, so low-quality bitmap scaling applies to
			// this element's content.
			RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.LowQuality);
			StartState = new PanZoomState();
		}
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			UpdateTemplateParts();
			// The handler is removed before it is added, so applying the template again never
			// registers OnLoaded twice.
			Loaded -= new RoutedEventHandler(OnLoaded);
			Loaded += new RoutedEventHandler(OnLoaded);
		}
		void UpdateTemplateParts() {
			// Unhooks the wheel handler from the old canvas before the part is replaced; Do skips
			// a missing canvas.
			canvas.Do(x => x.MouseWheel -= new System.Windows.Input.MouseWheelEventHandler(OnCanvasMouseWheel));
			canvas = (Canvas)GetTemplateChild(PART_Canvas);
			canvas.Do(x => x.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(OnCanvasMouseWheel));
			clientFramePresenter = (PanAndZoomClientFramePresenter)GetTemplateChild(PART_ClientFramePresenter);
			previewFramePresenter = (PanAndZoomPreviewFramePresenter)GetTemplateChild(PART_PreviewFramePresenter);
		}
		void OnCanvasMouseWheel(object sender, MouseWheelEventArgs e) {
			// Only Ctrl+wheel zooms; a plain wheel event is left unhandled for other handlers.
			if ((DevExpress.Xpf.Editors.Helpers.ModifierKeysHelper.GetKeyboardModifiers() & System.Windows.Input.ModifierKeys.Control) == 0)
				return;
			if (diagram != null && diagram.AllowZoom) {
				e.Handled = true;
				// The controller turns the wheel delta into the new zoom factor.
				diagram.ZoomFactor = diagram.Controller.ModifyZoomFactor(e.Delta);
			}
		}
		void OnLoaded(object sender, RoutedEventArgs e) {
			if (diagram == null)
				return;
			CreateContentBrush();
			InvalidateVisual();
		}
		protected override void OnMouseDown(MouseButtonEventArgs e) {
			base.OnMouseDown(e);
			// Clicks are ignored while the map has no valid size or bounds and for buttons other
			// than the left.
			if (!AllowMouseActions() || !IsLeftButtonDown(e))
				return;
			IsPressed = true;
			// Records the diagram state relative to the press point and the map size.
			PanZoomHelper.UpdatePanZoomState(StartState, diagram, e.GetPosition(this), ActualWidth, ActualHeight);
			// Capture keeps move and up events coming when the pointer leaves the map.
			CaptureMouse();
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			if (!AllowMouseActions()) {
				Cursor = DiagramCursors.DefaultCursor;
				return;
			}
			var mousePoint = e.GetPosition(this);
			// The cursor updates even without a press, giving hover feedback over the frame.
			Cursor = DiagramCursors.ToPlatformCursor(PanZoomHelper.GetCursor(diagram, StartState, mousePoint, ActualWidth, ActualHeight, IsPressed));
			if (!IsPressed) return;
			// Once set, DragStarted stays true until mouse up, so a small move back to the start
			// is not treated as a click.
			if (PanZoomHelper.IsDragStarted(StartState, mousePoint))
				DragStarted = true;
			// A null preview arrives as Rect.Empty, which hides the frame on the next render.
			var rect = PanZoomHelper.GetClientAreaOnMouseMove(diagram, StartState, mousePoint, previewBounds => {
				this.previewFrameBounds = previewBounds ?? Rect.Empty;
				InvalidateVisual();
			});
			// Rect.Empty means the move produced no area to apply.
			if (rect != Rect.Empty)
				PanZoomHelper.UpdateOffsetAndZoom(rect, diagram, StartState);
		}
		protected override void OnMouseUp(MouseButtonEventArgs e) {
			base.OnMouseUp(e);
			if (!AllowMouseActions() || !IsLeftButtonUp(e))
				return;
			PanZoomHelper.OnMouseUp(diagram, StartState, e.GetPosition(this), IsClickOccured(), () => { });
			ReleaseMouseCapture();
			// Resets all gesture state so the next press starts clean.
			StartState.MouseAction = PanZoomMouseAction.None;
			IsPressed = false;
			DragStarted = false;
			previewFrameBounds = Rect.Empty;
			InvalidateVisual();
		}
		protected override void OnRender(DrawingContext drawingContext) {
			// When the map cannot be drawn, the client frame is collapsed so an outdated frame is
			// not left showing.
			if (AllowDraw()) {
				SetClientFrameVisibility(Visibility.Visible);
				Draw(drawingContext);
			}
			else
				SetClientFrameVisibility(Visibility.Collapsed);
			base.OnRender(drawingContext);
		}
		void Draw(DrawingContext drawingContext) {
			// Map bounds are where the diagram content is placed. Client bounds are the diagram's
			// visible area converted to map coordinates.
			Rect diagramMapBounds = PanZoomHelper.GetMapBounds(diagram, ActualWidth, ActualHeight);
			Rect diagramClientBounds = PanZoomHelper.ConvertToMapRect(diagram, ActualWidth, ActualHeight);
			UpdateBackground(drawingContext);
			UpdateDiagramView(drawingContext, diagramMapBounds);
			UpdateClientFrame(diagramClientBounds);
			UpdatePreviewFrame();
		}
		void UpdateBackground(DrawingContext drawingContext) {
			double scale = PanZoomHelper.GetMapScale(diagram, ActualWidth, ActualHeight);
			var backgroundOffset = PanZoomHelper.GetBackgroundOffset(diagram, ActualWidth, ActualHeight);
			var bounds = diagram.GetActualPanZoomBounds();
			var bgBounds = diagram.Controller.ActualPageBounds;
			// Drawing is scaled and then translated. With scale 0.1 and offset (5,5), the diagram
			// point (100,0) lands at (15,5). The two Pop calls undo the two pushes.
			drawingContext.PushTransform(new TranslateTransform(backgroundOffset.X, backgroundOffset.Y));
			drawingContext.PushTransform(new ScaleTransform(scale, scale));
			// Draws the page background over the page bounds, clipped to the pan-zoom bounds, with
			// each region page drawn through the callback.
			diagram.DrawBackgroundWithClipping(drawingContext, bgBounds, bounds, rect => DrawCanvasRegionPage(drawingContext, rect));
			drawingContext.Pop();
			drawingContext.Pop();
		}
		void UpdateDiagramView(DrawingContext drawingContext, Rect diagramMapBounds) {
			// The viewbox is the pan-zoom area mapped through the root item's render transform.
			// Uniform stretch fits it into the map bounds without distortion.
			contentBrush.Viewbox = diagram.RootItem.RenderTransform.TransformBounds(diagram.GetActualPanZoomBounds());
			contentBrush.Viewport = diagramMapBounds;
#pragma warning disable 0618
			drawingContext.DrawRectangle(contentBrush, null, diagramMapBounds);
#pragma warning restore
		}
		void UpdateClientFrame(Rect bounds) {
			clientFramePresenter.Do(p => SetFrameClipAndBounds(p, bounds));
		}
		void UpdatePreviewFrame() {
			previewFramePresenter.Do(p => {
				// With no preview, the frame is hidden rather than collapsed.
				if (previewFrameBounds == Rect.Empty) {
					p.Visibility = Visibility.Hidden;
					return;
				}
				SetFrameClipAndBounds(p, previewFrameBounds);
			});
		}
		void SetFrameClipAndBounds(Control frame, Rect bounds) {
			frame.Visibility = Visibility.Visible;
			var frameBounds = GetActualFrameBounds(bounds, frame.BorderThickness);
			frame.SetBounds(frameBounds);
			frame.Clip = GetClipGeometry(frameBounds);
		}
		Rect GetActualFrameBounds(Rect bounds, Thickness borderThickness) {
			var frameOffset = new Thickness(GetFrameOffset(borderThickness.Left), GetFrameOffset(borderThickness.Top), GetFrameOffset(borderThickness.Right), GetFrameOffset(borderThickness.Bottom));
			return MathHelper.InflateRect(bounds, frameOffset.ToCoreThickness());
		}
		static double GetFrameOffset(double offset) {
			// Halves a border side and rounds away from zero, so 3 gives 2 and 1 gives 1. The
			// frame rect is inflated by these amounts.
			return Math.Round(offset / 2.0, 0, MidpointRounding.AwayFromZero);
		}
		bool AllowMouseActions() {
			// Zero size or non-rect map bounds disable all mouse actions.
			return (ActualWidth > 0 && ActualHeight > 0 && IsMapBoundsValid());
		}
		bool IsMapBoundsValid() {
			return diagram != null && !MathHelper.IsNotaRect(PanZoomHelper.GetMapBounds(diagram, ActualWidth, ActualHeight));
		}
		void SetClientFrameVisibility(Visibility visibility) {
			clientFramePresenter.Do(x => x.Visibility = visibility);
		}
		bool IsLeftButtonDown(MouseEventArgs e) {
			return e.LeftButton == MouseButtonState.Pressed;
		}
		bool IsLeftButtonUp(MouseEventArgs e) {
			return e.LeftButton == MouseButtonState.Released;
		}
		bool AllowDraw() {
			// Drawing also needs the content brush and the canvas part.
			return AllowMouseActions() && contentBrush != null && canvas != null;
		}
		internal void UpdateDiagram(DiagramControl newDiagram) {
			// Detaches the old diagram's handlers before attaching the new one.
			diagram.Do(d => DetachFromDiagram());
			newDiagram.Do(d => { diagram = d; AttachToDiagram(); });
		}
		void AttachToDiagram() {
			diagram.ZoomFactorChanged += Diagram_ZoomFactorChanged;
			// A diagram that has already loaded will not raise Loaded again, so the scroll
			// subscription is made at once. The Loaded handler covers later loads.
			if (diagram.IsLoaded)
				SubscribeToScrollChanged(diagram);
			diagram.Loaded += Diagram_Loaded;
			diagram.Unloaded += Diagram_Unloaded;
			diagram.CanvasBoundsChanged += Diagram_CanvasBoundsChanged;
			// The content brush is created only when the diagram has a root item.
			diagram.RootItem.Do(root => CreateContentBrush());
		}
		void DetachFromDiagram() {
			diagram.ZoomFactorChanged -= Diagram_ZoomFactorChanged;
			diagram.Loaded -= Diagram_Loaded;
			diagram.Unloaded -= Diagram_Unloaded;
			UnsubscribeToScrollChanged(diagram);
			diagram.CanvasBoundsChanged -= Diagram_CanvasBoundsChanged;
		}
		void Diagram_CanvasBoundsChanged(object sender, DiagramCanvasBoundsChangedEventArgs e) {
			CreateContentBrush();
			InvalidateVisual();
		}
		void Diagram_ZoomFactorChanged(object sender, DiagramZoomFactorChangedEventArgs e) {
			InvalidateVisual();
		}
		void Diagram_Loaded(object sender, RoutedEventArgs e) {
			SubscribeToScrollChanged((DiagramControl)sender);
		}
		void Diagram_Unloaded(object sender, RoutedEventArgs e) {
			UnsubscribeToScrollChanged((DiagramControl)sender);
		}
		void SubscribeToScrollChanged(DiagramControl diagram) {
			// No subscription happens while the layers host or its scroll owner is null.
			diagram.layersHost.Do(x => x.ScrollOwner.Do(y => y.ScrollChanged += ScrollOwner_ScrollChanged));
		}
		void UnsubscribeToScrollChanged(DiagramControl diagram) {
			diagram.layersHost.Do(x => x.ScrollOwner.Do(y => y.ScrollChanged -= ScrollOwner_ScrollChanged));
		}
		void ScrollOwner_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e) {
			InvalidateVisual();
		}
		RectangleGeometry GetClipGeometry(Rect frameBounds) {
			// The clip is the presenter's own area in the frame's local coordinates, found by
			// offsetting by the negated frame location and inflating by 2, so a frame dragged past
			// the edge is cut off.
			return new RectangleGeometry(MathHelper.InflateRect(new Rect(MathHelper.InvertPoint(frameBounds.Location), new Size(ActualWidth, ActualHeight)), 2));
		}
		bool IsClickOccured() {
			return IsPressed && !DragStarted;
		}
		void CreateContentBrush() {
			// Absolute units let Viewbox and Viewport take real coordinates instead of 0 to 1
			// fractions.
			contentBrush = new VisualBrush(diagram.RootItem) {
				ViewboxUnits = BrushMappingMode.Absolute,
				ViewportUnits = BrushMappingMode.Absolute,
				Stretch = Stretch.Uniform,
			};
		}
	}
	/// <summary>
	/// Has no members of its own; it gives the template a distinct control type for the client-area
	/// frame.
	/// </summary>
	public class PanAndZoomClientFramePresenter : Control<PanAndZoomClientFramePresenter> {
	}
	public class PanAndZoomPreviewFramePresenter : Control<PanAndZoomPreviewFramePresenter> {
	}
}
