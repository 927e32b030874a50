/*
 * Wraps one column entry of the query builder selection for display. Most properties read straight
 * through to the wrapped SelectionItemData, and Selected writes back to it. DisplayName and
 * IsMissing are copied once, at construction. Change notifications come from callers that invoke
 * RaisePropertyChanged on this object, such as DiagramQueryBuilderView.
 */
using System.ComponentModel;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.Utils;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
    [POCOViewModel()]
    public class QueryBuilderColumn {
        public static QueryBuilderColumn Create(SelectionItemData columnItemData, string displayName) {
            // Rejects table entries (Parent == -1). ViewModelSource.Create builds the POCO view
            // model type, which is why the constructor is protected.
            Guard.ArgumentMatch(columnItemData, "columnItemData", x => x.Parent != -1);
            return ViewModelSource.Create(() => new QueryBuilderColumn(columnItemData, displayName));
        }

        protected QueryBuilderColumn(SelectionItemData columnItemData, string displayName) {
            this.ColumnItemData = columnItemData;
            this.DisplayName = displayName;
            this.IsMissing = columnItemData.IsMissing;
        }

        internal readonly SelectionItemData ColumnItemData;

        public int Id { get { return ColumnItemData.Id; } }
        public int Parent { get { return ColumnItemData.Parent;} }

        public string Name { get { return ColumnItemData.Name; } }

        public string DisplayName { get; private set; }

        public bool IsMissing { get; private set; }

        public virtual bool? Selected {
            get { return ColumnItemData.Selected; }
            set {
                ColumnItemData.Selected = value;
            }
        }

        public SelectionItemData.FKState ForeignKey { get { return ColumnItemData.ForeignKey; } }

        public bool SortedAsc { get { return ColumnItemData.SortedAsc; } }

        public bool SortedDesc { get { return ColumnItemData.SortedDesc; } }

        public bool GroupedBy { get { return ColumnItemData.GroupedBy; } }

        public bool Aggregated { get { return ColumnItemData.Aggregated; } }
    }
}
