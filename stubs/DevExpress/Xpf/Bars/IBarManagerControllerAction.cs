// Stand-in for the DevExpress interface DevExpress.Xpf.Bars.IBarManagerControllerAction.
namespace DevExpress.Xpf.Bars {
	public interface IBarManagerControllerAction : IControllerAction {
	}
}
