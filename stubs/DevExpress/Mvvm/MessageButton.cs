// Stand-in for the DevExpress enum DevExpress.Mvvm.MessageButton.
namespace DevExpress.Mvvm {
	public enum MessageButton {
		OK,
		OKCancel,
		YesNoCancel,
		YesNo
	}
}
