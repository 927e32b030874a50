// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Filtering.PropertyInfo.
using System;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Editors.Filtering {
	public class PropertyInfo {
		public PropertyInfo(string name, string caption, Type type) {
			Name = name;
			Caption = caption;
			Type = type;
		}
		public string Name { get; private set; }
		public string Caption { get; private set; }
		public Type Type { get; private set; }
	}
}
