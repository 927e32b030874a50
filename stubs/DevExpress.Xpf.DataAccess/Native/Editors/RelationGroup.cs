// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.Editors.RelationGroup.
using System.Collections.ObjectModel;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class RelationGroup {
		readonly MasterDetailPresenter presenter;
		protected RelationGroup(string name, MasterDetailPresenter presenter) {
			Name = name;
			this.presenter = presenter;
			Relations = new ObservableCollection<Relation>();
		}
		public static RelationGroup Create(string name, MasterDetailPresenter presenter) {
			return new RelationGroup(name, presenter);
		}
		public string Name { get; private set; }
		public ObservableCollection<Relation> Relations { get; private set; }
		public void EditQuery() {
			presenter.EditQuery(Name);
		}
	}
}
