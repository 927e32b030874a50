// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DataBindingControllerBase.
namespace DevExpress.Diagram.Core.Native {
	public abstract class DataBindingControllerBase {
		public IDiagramControl Diagram { get; set; }
		public int RefreshCount { get; private set; }
		public virtual void Refresh() {
			RefreshCount++;
		}
	}
}
