// Stand-in for the DevExpress class DevExpress.Xpf.Editors.ListBoxEdit.
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Editors {
	public class ListBoxEdit : BaseEdit {
		public object SelectedItem { get; set; }
		public System.Collections.IEnumerable ItemsSource { get; set; }
	}
}
