/*
 * Defines the root container of a diagram control: the top of the item tree, which takes its
 * canvas from the owning DiagramControl and acts as a layer that receives the view transform and
 * answers hit tests. The static constructor locks the editing, geometry and collapse-button
 * properties of every root to fixed values, and the matching public members are shadowed only to
 * hide them from designers, IntelliSense and serialization. During deserialization, Children items
 * are first handed to the root deserialization context, and clearing Children is delegated to that
 * context as well.
 */
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.Xpf.Diagram.Native;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Diagram {
	public class DiagramRoot : DiagramContainerBase, IDiagramRoot, IDiagramContainerBase, IDiagramItem, ILayer, IXtraSupportDeserializeCollection {
		/// <summary>
		/// Runs once before the type is first used, so the fixed values and metadata overrides
		/// apply to every DiagramRoot instance.
		/// </summary>
		static DiagramRoot() {
			FixPropertyValues();

			DependencyPropertyRegistrator<DiagramRoot>.New()
				.OverrideMetadata(ClipToBoundsProperty, false)
				.OverrideMetadata(CanSelectProperty, false)
				.OverrideDefaultStyleKey();

			HideAreSubordinatesVisibleProperty<DiagramRoot>();
		}

		/// <summary>
		/// Owning control, assigned once in the constructor; it is passed to the items canvas and
		/// returned through IDiagramRoot.Diagram.
		/// </summary>
		protected internal readonly DiagramControl diagramCore;

		public DiagramRoot(DiagramControl diagram) {
			diagramCore = diagram;
			// Anchors the root at the top-left of its layout slot instead of the WPF default of
			// stretching.
			this.VerticalAlignment = VerticalAlignment.Top;
			this.HorizontalAlignment = HorizontalAlignment.Left;
		}
		/// <summary>
		/// Sealed so that subclasses change the controller only through CreateRootController, which
		/// keeps it a DiagramRootController.
		/// </summary>
		protected sealed override DiagramItemController CreateItemController() {
			return CreateRootController();
		}
		protected sealed override Canvas CreateItemsPanel() {
			return new NonLogicalCanvas(diagramCore);
		}
		/// <summary>
		/// The root reports no logical children, so logical-tree walks from it through
		/// LogicalTreeHelper find nothing.
		/// </summary>
		protected override IEnumerator LogicalChildren => Enumerable.Empty<object>().GetEnumerator();
		protected virtual DiagramRootController CreateRootController() {
			return new DiagramRootController(this);
		}
		/// <summary>
		/// Only offset and zoomFactor shape the transform; location and viewport are ignored. One
		/// RenderTransform, replaced on every call, maps the whole root with all its items from
		/// logical to display coordinates.
		/// </summary>
		void ILayer.Update(Point offset, Point location, Size viewport, double zoomFactor) {
			RenderTransform = new MatrixTransform(LayersHostController.CreateLogicToDisplayTransform(offset, zoomFactor));
		}
		IEnumerable<DevExpress.Diagram.Core.Native.IInputElement> ILayer.FindInputElements(Point displayPoint) {
			// An element counts as hit only when two tests pass: WPF input hit testing on the
			// item, at the point converted into the item's own coordinates, returns an element;
			// and for every ancestor listed before the root that clips to bounds, the point lies
			// inside the rectangle BoundedRect derives from that ancestor's rotated diagram
			// bounds. Ancestors that do not clip impose no limit, so part of an item sticking out
			// of a non-clipping container stays hittable, while the same part outside a clipping
			// container does not.
			var items = this.Controller().FindInputElements(displayPoint,
				(item, diagramPoint) => ((DiagramItem)item).InputHitTest(item.GetRelativePosition(diagramPoint)) != null &&
					item.GetParents().Cast<DiagramItem>().TakeWhile(x => x != this).All(x => !x.ClipToBoundsInternal() || MathHelper.BoundedRect(x.RotatedDiagramBounds()).Contains(diagramPoint)));
			return items;
		}
		/// <summary>
		/// Does nothing: the root's Angle is fixed at 0.0, and its RenderTransform is assigned by
		/// ILayer.Update.
		/// </summary>
		internal override void UpdateRotateTransform() {
		}
		IDiagramControl IDiagramRoot.Diagram { get { return diagramCore; } }

		/// <summary>
		/// For Children, the deserialized item is first registered with the root deserialization
		/// context; if it then already sits in Items, the method returns so the base path does not
		/// add it a second time. A value that is not an IDiagramItem skips registration, casts to
		/// null, and Items.Contains(null) is false, so base handling runs. Other property names go
		/// straight to the base.
		/// </summary>
		protected override void AddCollectionItem(string propertyName, XtraSetItemIndexEventArgs e) {
			if(propertyName == DiagramItemController.ChildrenProperty) {
				var item = e.Item.Value as IDiagramItem;
				if(DebugAssertHelper.MustBeTrue(item != null))
					((XtraItemEventArgs)e).DeserializingContainer().RootDeserializationContext.AddItemToRoot(item);
				if(Items.Contains((DiagramItem)item))
					return;
			}
			base.AddCollectionItem(propertyName, e);
		}

		bool IXtraSupportDeserializeCollection.ClearCollection(string propertyName, XtraItemEventArgs e) {
			// The && short-circuits, so for any property other than Children the context is never
			// looked up and false is returned; for Children the result of ClearRootItems is passed
			// back to the serializer.
			return propertyName == DiagramItemController.ChildrenProperty &&
				e.DeserializingContainer().RootDeserializationContext.ClearRootItems();
		}
		/// <summary>
		/// The interface requires this hook and AfterDeserializeCollection; the root does no work
		/// before or after a collection is deserialized.
		/// </summary>
		void IXtraSupportDeserializeCollection.BeforeDeserializeCollection(string propertyName, XtraItemEventArgs e) {
		}
		void IXtraSupportDeserializeCollection.AfterDeserializeCollection(string propertyName, XtraItemEventArgs e) {
		}
		#region hide properties
		/// <summary>
		/// The interface's Layout reads and writes the class property, so both views share one
		/// value.
		/// </summary>
		ContainerLayout IDiagramContainerBase.Layout { get { return Layout; } set { Layout = value; } }
		/// <summary>
		/// Each new member below shadows a base property only to attach attributes that keep it out
		/// of property grids, IntelliSense and designer serialization; reads and writes still reach
		/// the base, and most of these properties have their values locked in FixPropertyValues.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool? CanRotate { get { return base.CanRotate; } set { base.CanRotate = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new double Angle { get { return base.Angle; } set { base.Angle = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool CanDelete { get { return base.CanDelete; } set { base.CanDelete = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool? CanDeleteWithoutParent { get { return base.CanDeleteWithoutParent; } set { base.CanDeleteWithoutParent = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool? CanEdit { get { return base.CanEdit; } set { base.CanEdit = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool? CanResize { get { return base.CanResize; } set { base.CanResize = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool? CanMove { get { return base.CanMove; } set { base.CanMove = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool CanCopy { get { return base.CanCopy; } set { base.CanCopy = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool? CanCopyWithoutParent { get { return base.CanCopyWithoutParent; } set { base.CanCopyWithoutParent = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DiagramPointCollection ConnectionPoints { get { return base.ConnectionPoints; } set { base.ConnectionPoints = value; } }
		/// <summary>
		/// The setter discards its value, so only the base result is exposed;
		/// AreSubordinatesVisible below does the same.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new DiagramPointCollection ActualConnectionPoints { get { return base.ActualConnectionPoints; } set { } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new AdjustBoundaryBehavior AdjustBoundsBehavior { get { return base.AdjustBoundsBehavior; } set { base.AdjustBoundsBehavior = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Point Position { get { return base.Position; } set { base.Position = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool? CanSnapToThisItem { get { return base.CanSnapToThisItem; } set { base.CanSnapToThisItem = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool? CanSnapToOtherItems { get { return base.CanSnapToOtherItems; } set { base.CanSnapToOtherItems = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool IsSnapScope { get { return base.IsSnapScope; } set { base.IsSnapScope = value; } }
		/// <summary>
		/// Width, Height, MinWidth and MinHeight are hidden from designers but are not among the
		/// values locked in FixPropertyValues.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new double Width { get { return base.Width; } set { base.Width = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new double Height { get { return base.Height; } set { base.Height = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Sides Anchors { get { return base.Anchors; } set { base.Anchors = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new double MinWidth { get { return base.MinWidth; } set { base.MinWidth = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new double MinHeight { get { return base.MinHeight; } set { base.MinHeight = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool MoveWithSubordinates { get { return base.MoveWithSubordinates; } set { base.MoveWithSubordinates = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool CanHideSubordinates { get { return base.CanHideSubordinates; } set { base.CanHideSubordinates = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool AreSubordinatesVisible { get { return base.AreSubordinatesVisible; } set { } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Point CollapseButtonPosition { get { return base.CollapseButtonPosition; } set { base.CollapseButtonPosition = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Point CollapseButtonOffset { get { return base.CollapseButtonOffset; } set { base.CollapseButtonOffset = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Alignment CollapseButtonHorizontalAlignment { get { return base.CollapseButtonHorizontalAlignment; } set { base.CollapseButtonHorizontalAlignment = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Alignment CollapseButtonVerticalAlignment { get { return base.CollapseButtonVerticalAlignment; } set { base.CollapseButtonVerticalAlignment = value; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new CollapseButtonVisibilityMode CollapseButtonVisibilityMode { get { return base.CollapseButtonVisibilityMode; } set { base.CollapseButtonVisibilityMode = value; } }
		/// <summary>
		/// Appends 27 names after the base list, with base entries first and duplicates kept. Sizes
		/// appear as Size and MinSize, while the class shadows Width, Height, MinWidth and
		/// MinHeight.
		/// </summary>
		internal override IEnumerable<string> GetHiddenProperties() {
			return base.GetHiddenProperties().Concat(new[] {
				"CanRotate", "Angle", "CanDelete", "CanDeleteWithoutParent", "CanEdit", "CanResize", "CanMove", "CanCopy", "CanCopyWithoutParent",
				"ConnectionPoints", "ActualConnectionPoints", "AdjustBoundsBehavior", "Position", "CanSnapToThisItem", "CanSnapToOtherItems", "IsSnapScope",
				"Size", "Anchors", "MinSize", "MoveWithSubordinates", "CanHideSubordinates", "AreSubordinatesVisible", "CollapseButtonPosition",
				"CollapseButtonOffset", "CollapseButtonHorizontalAlignment", "CollapseButtonVerticalAlignment", "CollapseButtonVisibilityMode"
			});
		}
		/// <summary>
		/// Locks each listed dependency property of DiagramRoot to one value: every capability and
		/// snapping flag false, Angle 0.0, both points and the collapse-button offset at the
		/// origin, ConnectionPoints null, AdjustBoundsBehavior and Anchors at their enum defaults,
		/// and the collapse button centered on both axes. ActualConnectionPoints,
		/// AreSubordinatesVisible and the size properties are hidden but not locked here.
		/// </summary>
		static void FixPropertyValues() {
			DependencyPropertyRegistrator<DiagramRoot>.New()
				.FixPropertyValue(CanRotateProperty, false)
				.FixPropertyValue(AngleProperty, 0.0)
				.FixPropertyValue(CanDeleteProperty, false)
				.FixPropertyValue(CanDeleteWithoutParentProperty, false)
				.FixPropertyValue(CanEditProperty, false)
				.FixPropertyValue(CanResizeProperty, false)
				.FixPropertyValue(CanMoveProperty, false)
				.FixPropertyValue(CanCopyProperty, false)
				.FixPropertyValue(CanCopyWithoutParentProperty, false)
				.FixPropertyValue(ConnectionPointsProperty, null)
				.FixPropertyValue(AdjustBoundsBehaviorProperty, default(AdjustBoundaryBehavior))
				.FixPropertyValue(PositionProperty, new Point())
				.FixPropertyValue(CanSnapToThisItemProperty, false)
				.FixPropertyValue(CanSnapToOtherItemsProperty, false)
				.FixPropertyValue(IsSnapScopeProperty, false)
				.FixPropertyValue(AnchorsProperty, default(Sides))
				.FixPropertyValue(MoveWithSubordinatesProperty, false)
				.FixPropertyValue(CanHideSubordinatesProperty, false)
				.FixPropertyValue(CollapseButtonPositionProperty, new Point())
				.FixPropertyValue(CollapseButtonOffsetProperty, new Point())
				.FixPropertyValue(CollapseButtonHorizontalAlignmentProperty, Alignment.Center)
				.FixPropertyValue(CollapseButtonVerticalAlignmentProperty, Alignment.Center)
				.FixPropertyValue(CollapseButtonVisibilityModeProperty, (CollapseButtonVisibilityMode)2);
		}
		#endregion
		#region explicit
		/// <summary>
		/// These explicit members route IDiagramItem's IsTabStop, Tag and DataContext to the WPF
		/// properties of the same name, so setting them through the interface changes the element
		/// itself.
		/// </summary>
		bool IDiagramItem.IsTabStop { get => this.IsTabStop; set => this.IsTabStop = value; }
		object IDiagramItem.Tag { get => this.Tag; set => this.Tag = value; }
		object IDiagramItem.DataContext { get => this.DataContext; set => this.DataContext = value; }
		#endregion
	}
}
