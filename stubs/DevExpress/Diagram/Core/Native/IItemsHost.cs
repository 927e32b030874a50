// Stand-in for the DevExpress interface DevExpress.Diagram.Core.Native.IItemsHost.
namespace DevExpress.Diagram.Core.Native {
	public interface IItemsHost {
		void Add(IDiagramItem item);
		void Insert(int index, IDiagramItem item);
		void Remove(IDiagramItem item);
	}
}
