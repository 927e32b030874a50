// Stand-in for the DevExpress class DevExpress.Xpf.Editors.ExpressionEditor.ExpressionEditorControl.
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Editors.ExpressionEditor {
	public class ExpressionEditorControl : Control, DevExpress.Data.ExpressionEditor.IExpressionEditor {
		protected DevExpress.Data.ExpressionEditor.ExpressionEditorLogic fEditorLogic;
		public ExpressionEditorControl() {
			Loaded += (s, e) => {
				fEditorLogic = GetExpressionEditorLogic();
				fEditorLogic.Initialize();
			};
		}
		protected virtual DevExpress.Data.ExpressionEditor.ExpressionEditorLogic GetExpressionEditorLogic() {
			return new DevExpress.Data.ExpressionEditor.ExpressionEditorLogic(this, null);
		}
		public string ExpressionText { get; set; }
		/// <summary>
		/// Gives back the id itself, where DevExpress returns the localized text.
		/// </summary>
		public string GetResourceString(string stringId) {
			return stringId;
		}
	}
}
