// Stand-in for the DevExpress interface DevExpress.Xpf.Bars.IControllerAction.
using System.Windows;

namespace DevExpress.Xpf.Bars {
	public interface IControllerAction {
		void Execute(DependencyObject context);
	}
}
