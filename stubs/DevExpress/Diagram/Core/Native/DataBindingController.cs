// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DataBindingController.
namespace DevExpress.Diagram.Core.Native {
	public class DataBindingController : DataBindingControllerBase {
		public DataBindingController(IDataBindingBehavior behavior) {
			Behavior = behavior;
		}
		public IDataBindingBehavior Behavior { get; private set; }
		public void OnConnectorsSourceChanged() {
			Refresh();
		}
	}
}
