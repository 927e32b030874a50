// Stand-in for the DevExpress class DevExpress.Xpf.Grid.LookUp.LookUpEdit.
using System.Collections;
using System.Threading;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid.LookUp {
	public class LookUpEdit : DevExpress.Xpf.Editors.BaseEdit {
		public string Text { get; set; }
		public IEnumerable ItemsSource { get; set; }
	}
}
