// Stand-in for the DevExpress enum DevExpress.Mvvm.MessageIcon.
namespace DevExpress.Mvvm {
	public enum MessageIcon {
		None,
		Error,
		Question,
		Warning,
		Information
	}
}
