// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramContainerBase.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public abstract class DiagramContainerBase : DiagramItem, IDiagramContainerBase {
		public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register("Layout", typeof(ContainerLayout), typeof(DiagramContainerBase), new PropertyMetadata(ContainerLayout.None));
		protected DiagramContainerBase() {
			Items = new DiagramItemCollection(this);
		}
		public DiagramItemCollection Items { get; private set; }
		public ContainerLayout Layout { get { return (ContainerLayout)GetValue(LayoutProperty); } set { SetValue(LayoutProperty, value); } }
		IEnumerable<IDiagramItem> IDiagramContainerBase.Children { get { return Items; } }
		protected virtual Canvas CreateItemsPanel() {
			return new Canvas();
		}
		protected static void HideAreSubordinatesVisibleProperty<T>() where T : DiagramContainerBase {
			AreSubordinatesVisibleProperty.OverrideMetadata(typeof(T), new PropertyMetadata(true));
		}
		public static readonly DependencyProperty ShowHeaderProperty = DependencyProperty.Register("ShowHeader", typeof(bool), typeof(DiagramContainerBase), new PropertyMetadata(false));
		public static readonly DependencyProperty CanAddItemsProperty = DependencyProperty.Register("CanAddItems", typeof(bool?), typeof(DiagramContainerBase), new PropertyMetadata(null));
		public static readonly DependencyProperty DragModeProperty = DependencyProperty.Register("DragMode", typeof(ContainerDragMode), typeof(DiagramContainerBase), new PropertyMetadata(ContainerDragMode.ByAnyPoint));
		public bool ShowHeader { get { return (bool)GetValue(ShowHeaderProperty); } set { SetValue(ShowHeaderProperty, value); } }
		public bool? CanAddItems { get { return (bool?)GetValue(CanAddItemsProperty); } set { SetValue(CanAddItemsProperty, value); } }
		public ContainerDragMode DragMode { get { return (ContainerDragMode)GetValue(DragModeProperty); } set { SetValue(DragModeProperty, value); } }
		protected virtual void AddCollectionItem(string propertyName, DevExpress.Utils.Serializing.XtraSetItemIndexEventArgs e) {
			if(e.Item.Value is DiagramItem item)
				Items.Add(item);
		}
	}
}
