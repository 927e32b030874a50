// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.OrgChartController.
namespace DevExpress.Diagram.Core.Native {
	public class OrgChartController : DataBindingControllerBase {
		public OrgChartController(IOrgChartBehavior behavior) {
			Behavior = behavior;
		}
		public IOrgChartBehavior Behavior { get; private set; }
		public bool IsLayoutApplied { get; private set; }
		public void ApplyAutoLayout() {
			IsLayoutApplied = true;
		}
		public void OnExpandSubordinatesButtonModeChanged() {
			Refresh();
		}
	}
}
