// Stand-in for the DevExpress interface DevExpress.Diagram.Core.Native.IDataBindingBehavior.
namespace DevExpress.Diagram.Core.Native {
	public interface IDataBindingBehavior {
		CancelEventResult RaiseDiagramConnectorAdding(IDiagramConnector connector, ref object dataItem);
		void RaiseDiagramConnectorAdded(IDiagramConnector connector, ref object dataItem);
	}
}
