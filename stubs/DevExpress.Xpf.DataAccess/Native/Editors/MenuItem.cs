// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.Editors.MenuItem.
using System;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class MenuItem {
		readonly Action<string> select;
		public MenuItem(string caption, Action<string> select) {
			Caption = caption;
			this.select = select;
			Command = new DelegateCommand(() => select(caption));
		}
		public string Caption { get; private set; }
		public System.Windows.Input.ICommand Command { get; private set; }
	}
}
