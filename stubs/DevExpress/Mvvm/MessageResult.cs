// Stand-in for the DevExpress enum DevExpress.Mvvm.MessageResult.
namespace DevExpress.Mvvm {
	public enum MessageResult {
		None,
		OK,
		Cancel,
		Yes,
		No
	}
}
