// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramContainerController.
using System.Windows;

namespace DevExpress.Diagram.Core {
	public class DiagramContainerController : DevExpress.Diagram.Core.Native.DiagramItemController {
		public DiagramContainerController(IDiagramContainer container) : base(container) {
		}
		internal virtual bool CanDeleteCore() {
			return false;
		}
		internal virtual DevExpress.Diagram.Core.InteractiveLayout.IActualPaddingInfo CalculateActualPadding(Size itemSize, string header) {
			return new ActualPaddingInfo(((IDiagramContainer)Item).Padding, header);
		}
		class ActualPaddingInfo : DevExpress.Diagram.Core.InteractiveLayout.IActualPaddingInfo {
			public ActualPaddingInfo(ThicknessInfo padding, string header) {
				Padding = string.IsNullOrEmpty(header) ? padding : new ThicknessInfo(padding.Left, padding.Top + 20, padding.Right, padding.Bottom);
			}
			public ThicknessInfo Padding { get; private set; }
		}
	}
}
