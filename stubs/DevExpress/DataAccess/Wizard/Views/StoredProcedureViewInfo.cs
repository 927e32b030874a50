// Stand-in for the DevExpress class DevExpress.DataAccess.Wizard.Views.StoredProcedureViewInfo.
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Wizard.Views {
	public class StoredProcedureViewInfo {
		public StoredProcedureViewInfo(string name) {
			Name = name;
		}
		public string Name { get; private set; }
		public override string ToString() {
			return Name;
		}
	}
}
