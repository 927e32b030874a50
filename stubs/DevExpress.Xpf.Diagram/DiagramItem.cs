// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramItem.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramItem : Control, IDiagramItem {
		/// <summary>
		/// The nullable Can properties default to null, and nothing in this stub resolves that
		/// null; the real item falls back on the matching setting of the diagram, such as
		/// AllowRotateItems for CanRotate.
		/// </summary>
		public static readonly DependencyProperty CanRotateProperty = DependencyProperty.Register("CanRotate", typeof(bool?), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(Point), typeof(DiagramItem), new PropertyMetadata(new Point(), (d, e) => ((DiagramItem)d).OnBoundsChanged(new DiagramItemBoundsChangedEventArgs((Point)e.NewValue, ((DiagramItem)d).RenderSize))));
		public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(DiagramItem), new PropertyMetadata(0d));
		public static readonly DependencyProperty CanDeleteProperty = DependencyProperty.Register("CanDelete", typeof(bool), typeof(DiagramItem), new PropertyMetadata(true));
		public static readonly DependencyProperty CanDeleteWithoutParentProperty = DependencyProperty.Register("CanDeleteWithoutParent", typeof(bool?), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty CanEditProperty = DependencyProperty.Register("CanEdit", typeof(bool?), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty CanResizeProperty = DependencyProperty.Register("CanResize", typeof(bool?), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty CanMoveProperty = DependencyProperty.Register("CanMove", typeof(bool?), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty CanCopyProperty = DependencyProperty.Register("CanCopy", typeof(bool), typeof(DiagramItem), new PropertyMetadata(true));
		public static readonly DependencyProperty CanCopyWithoutParentProperty = DependencyProperty.Register("CanCopyWithoutParent", typeof(bool?), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty CanSelectProperty = DependencyProperty.Register("CanSelect", typeof(bool), typeof(DiagramItem), new PropertyMetadata(true));
		public static readonly DependencyProperty ConnectionPointsProperty = DependencyProperty.Register("ConnectionPoints", typeof(DiagramPointCollection), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty ActualConnectionPointsProperty = DependencyProperty.Register("ActualConnectionPoints", typeof(DiagramPointCollection), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty AdjustBoundsBehaviorProperty = DependencyProperty.Register("AdjustBoundsBehavior", typeof(AdjustBoundaryBehavior), typeof(DiagramItem), new PropertyMetadata(default(AdjustBoundaryBehavior)));
		public static readonly DependencyProperty CanSnapToThisItemProperty = DependencyProperty.Register("CanSnapToThisItem", typeof(bool?), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty CanSnapToOtherItemsProperty = DependencyProperty.Register("CanSnapToOtherItems", typeof(bool?), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty IsSnapScopeProperty = DependencyProperty.Register("IsSnapScope", typeof(bool), typeof(DiagramItem), new PropertyMetadata(false));
		public static readonly DependencyProperty AnchorsProperty = DependencyProperty.Register("Anchors", typeof(Sides), typeof(DiagramItem), new PropertyMetadata(Sides.None));
		public static readonly DependencyProperty MoveWithSubordinatesProperty = DependencyProperty.Register("MoveWithSubordinates", typeof(bool), typeof(DiagramItem), new PropertyMetadata(false));
		public static readonly DependencyProperty CanHideSubordinatesProperty = DependencyProperty.Register("CanHideSubordinates", typeof(bool), typeof(DiagramItem), new PropertyMetadata(false));
		public static readonly DependencyProperty AreSubordinatesVisibleProperty = DependencyProperty.Register("AreSubordinatesVisible", typeof(bool), typeof(DiagramItem), new PropertyMetadata(true));
		public static readonly DependencyProperty CollapseButtonPositionProperty = DependencyProperty.Register("CollapseButtonPosition", typeof(Point), typeof(DiagramItem), new PropertyMetadata(new Point()));
		public static readonly DependencyProperty CollapseButtonOffsetProperty = DependencyProperty.Register("CollapseButtonOffset", typeof(Point), typeof(DiagramItem), new PropertyMetadata(new Point()));
		public static readonly DependencyProperty CollapseButtonHorizontalAlignmentProperty = DependencyProperty.Register("CollapseButtonHorizontalAlignment", typeof(Alignment), typeof(DiagramItem), new PropertyMetadata(Alignment.Center));
		public static readonly DependencyProperty CollapseButtonVerticalAlignmentProperty = DependencyProperty.Register("CollapseButtonVerticalAlignment", typeof(Alignment), typeof(DiagramItem), new PropertyMetadata(Alignment.Center));
		public static readonly DependencyProperty CollapseButtonVisibilityModeProperty = DependencyProperty.Register("CollapseButtonVisibilityMode", typeof(CollapseButtonVisibilityMode), typeof(DiagramItem), new PropertyMetadata(default(CollapseButtonVisibilityMode)));
		public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(DiagramItem), new PropertyMetadata(null));
		public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(DiagramItem), new PropertyMetadata(1d));
		public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection), typeof(DiagramItem), new PropertyMetadata(null));
		public bool? CanRotate { get { return (bool?)GetValue(CanRotateProperty); } set { SetValue(CanRotateProperty, value); } }
		public double Angle { get { return (double)GetValue(AngleProperty); } set { SetValue(AngleProperty, value); } }
		public bool CanDelete { get { return (bool)GetValue(CanDeleteProperty); } set { SetValue(CanDeleteProperty, value); } }
		public bool? CanDeleteWithoutParent { get { return (bool?)GetValue(CanDeleteWithoutParentProperty); } set { SetValue(CanDeleteWithoutParentProperty, value); } }
		public bool? CanEdit { get { return (bool?)GetValue(CanEditProperty); } set { SetValue(CanEditProperty, value); } }
		public bool? CanResize { get { return (bool?)GetValue(CanResizeProperty); } set { SetValue(CanResizeProperty, value); } }
		public bool? CanMove { get { return (bool?)GetValue(CanMoveProperty); } set { SetValue(CanMoveProperty, value); } }
		public bool CanCopy { get { return (bool)GetValue(CanCopyProperty); } set { SetValue(CanCopyProperty, value); } }
		public bool? CanCopyWithoutParent { get { return (bool?)GetValue(CanCopyWithoutParentProperty); } set { SetValue(CanCopyWithoutParentProperty, value); } }
		public bool CanSelect { get { return (bool)GetValue(CanSelectProperty); } set { SetValue(CanSelectProperty, value); } }
		public DiagramPointCollection ConnectionPoints { get { return (DiagramPointCollection)GetValue(ConnectionPointsProperty); } set { SetValue(ConnectionPointsProperty, value); } }
		public DiagramPointCollection ActualConnectionPoints { get { return (DiagramPointCollection)GetValue(ActualConnectionPointsProperty); } set { SetValue(ActualConnectionPointsProperty, value); } }
		public AdjustBoundaryBehavior AdjustBoundsBehavior { get { return (AdjustBoundaryBehavior)GetValue(AdjustBoundsBehaviorProperty); } set { SetValue(AdjustBoundsBehaviorProperty, value); } }
		public Point Position { get { return (Point)GetValue(PositionProperty); } set { SetValue(PositionProperty, value); } }
		public bool? CanSnapToThisItem { get { return (bool?)GetValue(CanSnapToThisItemProperty); } set { SetValue(CanSnapToThisItemProperty, value); } }
		public bool? CanSnapToOtherItems { get { return (bool?)GetValue(CanSnapToOtherItemsProperty); } set { SetValue(CanSnapToOtherItemsProperty, value); } }
		public bool IsSnapScope { get { return (bool)GetValue(IsSnapScopeProperty); } set { SetValue(IsSnapScopeProperty, value); } }
		public Sides Anchors { get { return (Sides)GetValue(AnchorsProperty); } set { SetValue(AnchorsProperty, value); } }
		public bool MoveWithSubordinates { get { return (bool)GetValue(MoveWithSubordinatesProperty); } set { SetValue(MoveWithSubordinatesProperty, value); } }
		public bool CanHideSubordinates { get { return (bool)GetValue(CanHideSubordinatesProperty); } set { SetValue(CanHideSubordinatesProperty, value); } }
		public bool AreSubordinatesVisible { get { return (bool)GetValue(AreSubordinatesVisibleProperty); } set { SetValue(AreSubordinatesVisibleProperty, value); } }
		public Point CollapseButtonPosition { get { return (Point)GetValue(CollapseButtonPositionProperty); } set { SetValue(CollapseButtonPositionProperty, value); } }
		public Point CollapseButtonOffset { get { return (Point)GetValue(CollapseButtonOffsetProperty); } set { SetValue(CollapseButtonOffsetProperty, value); } }
		public Alignment CollapseButtonHorizontalAlignment { get { return (Alignment)GetValue(CollapseButtonHorizontalAlignmentProperty); } set { SetValue(CollapseButtonHorizontalAlignmentProperty, value); } }
		public Alignment CollapseButtonVerticalAlignment { get { return (Alignment)GetValue(CollapseButtonVerticalAlignmentProperty); } set { SetValue(CollapseButtonVerticalAlignmentProperty, value); } }
		public CollapseButtonVisibilityMode CollapseButtonVisibilityMode { get { return (CollapseButtonVisibilityMode)GetValue(CollapseButtonVisibilityModeProperty); } set { SetValue(CollapseButtonVisibilityModeProperty, value); } }
		public Brush Stroke { get { return (Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
		public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
		public DoubleCollection StrokeDashArray { get { return (DoubleCollection)GetValue(StrokeDashArrayProperty); } set { SetValue(StrokeDashArrayProperty, value); } }
		DiagramItemController controller;
		internal DiagramItemController ControllerCore { get { return controller ?? (controller = CreateItemController()); } }
		DiagramItemController IDiagramItem.Controller { get { return ControllerCore; } }
		IDiagramItem IDiagramItem.ParentItem { get { return ParentItem; } set { ParentItem = (DiagramItem)value; } }
		public DiagramItem ParentItem { get; private set; }
		public DiagramControl GetDiagram() {
			for(var item = this; item != null; item = item.ParentItem)
				if(item is DiagramRoot)
					return ((DiagramRoot)item).diagramCore;
			return DiagramControl.GetDiagram(this);
		}
		public IEnumerable<DiagramItem> GetSelfAndChildren() {
			yield return this;
			var container = this as DiagramContainerBase;
			if(container != null)
				foreach(var child in container.Items.SelectMany(x => x.GetSelfAndChildren()))
					yield return child;
		}
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
			base.OnRenderSizeChanged(sizeInfo);
			OnBoundsChanged(new DiagramItemBoundsChangedEventArgs(Position, sizeInfo.NewSize));
		}
		protected virtual void OnBoundsChanged(DiagramItemBoundsChangedEventArgs e) {
		}
		protected virtual void OnClosedEditor(DiagramClosedEditorEventArgs e) {
		}
		protected virtual DiagramItemController CreateItemController() {
			return new DiagramItemController(this);
		}
		internal virtual IEnumerable<string> GetHiddenProperties() {
			return Enumerable.Empty<string>();
		}
		/// <summary>
		/// Angle has no visual effect in this stub, because it has no change callback and this
		/// method does nothing; the real item is drawn rotated by Angle degrees.
		/// </summary>
		internal virtual void UpdateRotateTransform() {
		}
	}
}
