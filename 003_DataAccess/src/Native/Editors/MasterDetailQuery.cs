/*
 * A named query with the observable list of columns shown for it. The list is created once, and
 * only its contents change.
 */
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class MasterDetailQuery {
        readonly string name;
        readonly ObservableCollection<MasterDetailColumn> columns;
        public MasterDetailQuery(string name) {
            this.name = name;
            this.columns = new ObservableCollection<MasterDetailColumn>();
        }

        public string Name {
            get { return name; }
        }

        public ObservableCollection<MasterDetailColumn> Columns {
            get { return this.columns; }
        }
    }
}
