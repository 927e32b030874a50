/*
 * Holds the diagram items owned by one item and routes every insert, move, replace, remove and
 * clear through an ItemCollectionController. Each override hands the controller its arguments plus
 * a callback that performs the plain ObservableCollection change. SetHost wraps a Canvas as the
 * controller's items host.
 */
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Diagram;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;

namespace DevExpress.Xpf.Diagram {
	public sealed class DiagramItemCollection : ObservableCollection<DiagramItem> {
		readonly ItemCollectionController<DiagramItem> controller;

		internal DiagramItemCollection(DiagramItem ownerItem) {
			this.controller = new ItemCollectionController<DiagramItem>(ownerItem, this);
		}

		protected override void InsertItem(int index, DiagramItem item) {
			// The base insert, and with it the CollectionChanged event, happens only if the
			// controller invokes this callback; the other overrides follow the same pattern.
			controller.InsertItem(index, item, () => base.InsertItem(index, item));
		}
		protected override void MoveItem(int oldIndex, int newIndex) {
			controller.MoveItem(oldIndex, newIndex, () => base.MoveItem(oldIndex, newIndex));
		}
		protected override void SetItem(int index, DiagramItem item) {
			controller.SetItem(index, item, () => base.SetItem(index, item));
		}
		protected override void RemoveItem(int index) {
			controller.RemoveItem(index, () => base.RemoveItem(index));
		}
		protected override void ClearItems() {
			controller.ClearItems(() => base.ClearItems());
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public void SetHost(Canvas panel) {
			controller.SetHost(panel.With(x => new PanelItemsHost(x)));
		}
		/// <summary>
		/// Adapts a Canvas to IItemsHost by forwarding to its Children; each cast throws
		/// InvalidCastException for an IDiagramItem that is not a DiagramItem.
		/// </summary>
		class PanelItemsHost : IItemsHost {
			internal readonly Canvas Panel;

			public PanelItemsHost(Canvas panel) {
				Panel = panel;
			}
			void IItemsHost.Add(IDiagramItem item) {
				Panel.Children.Add((DiagramItem)item);
			}
			void IItemsHost.Insert(int index, IDiagramItem item) {
				Panel.Children.Insert(index, (DiagramItem)item);
			}
			void IItemsHost.Remove(IDiagramItem item) {
				Panel.Children.Remove((DiagramItem)item);
			}
		}
	}
}
