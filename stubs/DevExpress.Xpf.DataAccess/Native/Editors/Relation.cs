// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.Editors.Relation.
using System.Collections.ObjectModel;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class Relation {
		readonly MasterDetailPresenter presenter;
		protected Relation(RelationGroup group, MasterDetailInfo info, MasterDetailPresenter presenter) {
			Group = group;
			Info = info;
			this.presenter = presenter;
			Name = info.Name;
			Conditions = new ObservableCollection<Condition>();
		}
		public static Relation Create(RelationGroup group, MasterDetailInfo info, MasterDetailPresenter presenter) {
			return new Relation(group, info, presenter);
		}
		public RelationGroup Group { get; private set; }
		public MasterDetailInfo Info { get; private set; }
		public string Name { get; set; }
		public ObservableCollection<Condition> Conditions { get; private set; }
		public void Edit() {
			presenter.EditRelation(Name);
		}
	}
}
