// Stand-in for the DevExpress interface DevExpress.Diagram.Core.Native.IOrgChartBehavior.
namespace DevExpress.Diagram.Core.Native {
	public interface IOrgChartBehavior {
		object CreateConnectorDataContext(object from, object to);
	}
}
