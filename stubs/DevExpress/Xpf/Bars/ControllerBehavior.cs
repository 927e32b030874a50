// Stand-in for the DevExpress class DevExpress.Xpf.Bars.ControllerBehavior.
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Bars {
	public class ControllerBehavior : DevExpress.Mvvm.UI.Interactivity.Behavior<DependencyObject> {
		public ControllerBehavior() {
			Actions = new ObservableCollection<IControllerAction>();
		}
		public ObservableCollection<IControllerAction> Actions { get; private set; }
		public void Execute() {
			foreach(var action in Actions)
				action.Execute(AssociatedObject);
		}
	}
}
