// Stand-in for the DevExpress class DevExpress.Xpf.Core.Theme.
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Core {
	public class Theme {
		public Theme(string name) {
			Name = name;
		}
		public string Name { get; private set; }
	}
}
