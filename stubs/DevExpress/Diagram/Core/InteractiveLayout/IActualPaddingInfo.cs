// Stand-in for the DevExpress interface DevExpress.Diagram.Core.InteractiveLayout.IActualPaddingInfo.
namespace DevExpress.Diagram.Core.InteractiveLayout {
	public interface IActualPaddingInfo {
		ThicknessInfo Padding { get; }
	}
}
