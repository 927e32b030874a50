// Stand-in for the DevExpress class DevExpress.Xpf.Editors.UITypeEditorValue.
namespace DevExpress.Xpf.Editors {
	public class UITypeEditorValue {
		public UITypeEditorValue(object content, object editValue) {
			Content = content;
			EditValue = editValue;
		}
		public object Content { get; private set; }
		public object EditValue { get; set; }
	}
}
