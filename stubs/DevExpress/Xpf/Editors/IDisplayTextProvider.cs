// Stand-in for the DevExpress interface DevExpress.Xpf.Editors.IDisplayTextProvider.
namespace DevExpress.Xpf.Editors {
	public interface IDisplayTextProvider {
		bool? GetDisplayText(string originalDisplayText, object value, out string displayText);
	}
}
