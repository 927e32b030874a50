// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the columns of a grid, also found by field name.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.Xpf.Grid
{
    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        internal GridControl Owner { get; set; }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.Owner = Owner;
            base.InsertItem(index, item);
        }

        public GridColumn this[string fieldName]
        {
            get { return GetColumnByFieldName(fieldName); }
        }

        public GridColumn GetColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(column => column.FieldName == fieldName);
        }

        /// <summary>
        /// BeginUpdate and EndUpdate do nothing here, so each change notifies at once, unlike
        /// DevExpress.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }
}
