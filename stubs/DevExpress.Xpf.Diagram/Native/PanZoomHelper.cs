// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.PanZoomHelper.
using System;
using System.Linq;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram.Themes;

namespace DevExpress.Xpf.Diagram.Native {
	public static class PanZoomHelper {
		static Rect GetBounds(DiagramControl diagram) {
			var bounds = diagram.GetActualPanZoomBounds();
			return bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0 ? new Rect(diagram.PageSize) : bounds;
		}
		public static double GetMapScale(DiagramControl diagram, double width, double height) {
			var bounds = GetBounds(diagram);
			return Math.Min(width / bounds.Width, height / bounds.Height);
		}
		static Point GetMapOffset(DiagramControl diagram, double width, double height) {
			var bounds = GetBounds(diagram);
			var scale = GetMapScale(diagram, width, height);
			return new Point((width - bounds.Width * scale) / 2, (height - bounds.Height * scale) / 2);
		}
		public static Rect GetMapBounds(DiagramControl diagram, double width, double height) {
			var bounds = GetBounds(diagram);
			var scale = GetMapScale(diagram, width, height);
			return new Rect(GetMapOffset(diagram, width, height), new Size(bounds.Width * scale, bounds.Height * scale));
		}
		public static Point GetBackgroundOffset(DiagramControl diagram, double width, double height) {
			var bounds = GetBounds(diagram);
			var scale = GetMapScale(diagram, width, height);
			var offset = GetMapOffset(diagram, width, height);
			return new Point(offset.X - bounds.X * scale, offset.Y - bounds.Y * scale);
		}
		static Rect GetViewport(DiagramControl diagram) {
			var zoom = diagram.ZoomFactor <= 0 ? 1 : diagram.ZoomFactor;
			return new Rect(diagram.ScrollOffset, new Size(diagram.ActualWidth / zoom, diagram.ActualHeight / zoom));
		}
		public static Rect ConvertToMapRect(DiagramControl diagram, double width, double height) {
			var scale = GetMapScale(diagram, width, height);
			var offset = GetBackgroundOffset(diagram, width, height);
			var viewport = GetViewport(diagram);
			return new Rect(viewport.X * scale + offset.X, viewport.Y * scale + offset.Y, viewport.Width * scale, viewport.Height * scale);
		}
		public static void UpdatePanZoomState(PanZoomState state, DiagramControl diagram, Point mousePoint, double width, double height) {
			state.StartPoint = mousePoint;
			state.StartClientBounds = ConvertToMapRect(diagram, width, height);
			state.MapWidth = width;
			state.MapHeight = height;
			state.MouseAction = state.StartClientBounds.Contains(mousePoint) ? PanZoomMouseAction.Move : PanZoomMouseAction.None;
		}
		public static DiagramCursor GetCursor(DiagramControl diagram, PanZoomState state, Point mousePoint, double width, double height, bool isPressed) {
			if(isPressed && state.MouseAction == PanZoomMouseAction.Move || ConvertToMapRect(diagram, width, height).Contains(mousePoint))
				return DiagramCursor.Move;
			return DiagramCursor.Default;
		}
		public static bool IsDragStarted(PanZoomState state, Point mousePoint) {
			return (mousePoint - state.StartPoint).Length > SystemParameters.MinimumHorizontalDragDistance;
		}
		public static Rect GetClientAreaOnMouseMove(DiagramControl diagram, PanZoomState state, Point mousePoint, Action<Rect?> updatePreview) {
			if(state.MouseAction != PanZoomMouseAction.Move) {
				updatePreview(null);
				return Rect.Empty;
			}
			var bounds = state.StartClientBounds;
			bounds.Offset(mousePoint - state.StartPoint);
			updatePreview(bounds);
			return bounds;
		}
		public static void UpdateOffsetAndZoom(Rect clientBounds, DiagramControl diagram, PanZoomState state) {
			var scale = GetMapScale(diagram, state.MapWidth, state.MapHeight);
			var offset = GetBackgroundOffset(diagram, state.MapWidth, state.MapHeight);
			diagram.ScrollToPoint(new Point((clientBounds.X - offset.X) / scale, (clientBounds.Y - offset.Y) / scale), HorizontalAlignment.Left, VerticalAlignment.Top);
		}
		public static void OnMouseUp(DiagramControl diagram, PanZoomState state, Point mousePoint, bool isClick, Action onMouseUp) {
			if(isClick && state.MapWidth > 0) {
				var viewport = GetViewport(diagram);
				var scale = GetMapScale(diagram, state.MapWidth, state.MapHeight);
				var offset = GetBackgroundOffset(diagram, state.MapWidth, state.MapHeight);
				var center = new Point((mousePoint.X - offset.X) / scale, (mousePoint.Y - offset.Y) / scale);
				diagram.ScrollToPoint(new Point(center.X - viewport.Width / 2, center.Y - viewport.Height / 2), HorizontalAlignment.Left, VerticalAlignment.Top);
			}
			onMouseUp();
		}
	}
}
