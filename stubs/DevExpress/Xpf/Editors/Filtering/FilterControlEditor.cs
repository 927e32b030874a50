// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Filtering.FilterControlEditor.
using System;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors.Filtering {
	public class FilterControlEditor : Control {
		public ClauseNode Node { get; set; }
		public int Index { get; set; } = -1;
		public DevExpress.Data.Filtering.CriteriaOperator Operator { get { return Node == null || Index < 0 || Index >= Node.AdditionalOperands.Count ? null : Node.AdditionalOperands[Index]; } }
		public object EditorData { get; private set; }
		public bool IsRawValue { get; private set; }
		protected void ResetData(object value, bool isRawValue) {
			EditorData = value;
			IsRawValue = isRawValue;
		}
		protected void RefreshContent() {
			SetUpEditorData();
		}
		protected virtual void ResetEditorData(Type columnType, object currentValue) {
			ResetData(currentValue, true);
		}
		protected virtual void ChangeOperandType() {
		}
		protected virtual void SetUpEditorData() {
		}
	}
}
