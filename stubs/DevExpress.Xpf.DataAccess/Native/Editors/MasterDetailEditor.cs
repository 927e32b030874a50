// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.Editors.MasterDetailEditor.
using DevExpress.Data;
using DevExpress.DataAccess.Native.Filtering;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class MasterDetailEditor : System.Windows.Controls.Control {
		public static readonly System.Windows.DependencyProperty EditorProperty = System.Windows.DependencyProperty.RegisterAttached("Editor", typeof(MasterDetailEditor), typeof(MasterDetailEditor), new System.Windows.FrameworkPropertyMetadata(null, System.Windows.FrameworkPropertyMetadataOptions.Inherits));
		public static readonly System.Windows.DependencyProperty ViewProperty = System.Windows.DependencyProperty.Register("View", typeof(MasterDetailEditorViewBase), typeof(MasterDetailEditor), new System.Windows.PropertyMetadata(null));
		public MasterDetailEditor() {
			SetEditor(this, this);
		}
		public MasterDetailEditorViewBase View { get { return (MasterDetailEditorViewBase)GetValue(ViewProperty); } set { SetValue(ViewProperty, value); } }
		public static MasterDetailEditor GetEditor(System.Windows.DependencyObject d) {
			return (MasterDetailEditor)d.GetValue(EditorProperty);
		}
		public static void SetEditor(System.Windows.DependencyObject d, MasterDetailEditor value) {
			d.SetValue(EditorProperty, value);
		}
	}
}
