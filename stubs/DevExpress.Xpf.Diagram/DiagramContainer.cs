// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.DiagramContainer.
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	public class DiagramContainer : DiagramContainerBase, IDiagramContainer {
		public object Shape { get; set; }
		ThicknessInfo IDiagramContainer.Padding { get { return Padding.ToCoreThickness(); } }
		ThicknessInfo IDiagramContainer.HeaderPadding { get { return HeaderPadding.ToCoreThickness(); } }
		public Thickness HeaderPadding { get; set; }
		protected sealed override DiagramItemController CreateItemController() {
			return CreateContainerController();
		}
		protected virtual DiagramContainerController CreateContainerController() {
			return new DiagramContainerController(this);
		}
	}
}
