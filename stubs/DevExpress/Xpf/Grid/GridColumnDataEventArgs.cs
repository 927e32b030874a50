// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): asks for or hands over the value of an unbound column in one row.
using System;

namespace DevExpress.Xpf.Grid
{
    public class GridColumnDataEventArgs : EventArgs
    {
        private readonly GridControl grid;

        public GridColumnDataEventArgs(GridControl grid, GridColumn column, int listSourceRowIndex, bool isGetData, object value)
        {
            this.grid = grid;
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            IsGetData = isGetData;
            Value = value;
        }

        public GridColumn Column { get; }

        public int ListSourceRowIndex { get; }

        public bool IsGetData { get; }

        public bool IsSetData
        {
            get { return !IsGetData; }
        }

        public object Value { get; set; }

        /// <summary>
        /// Reflection only here, so a field that is no public property gives null, unlike
        /// DevExpress.
        /// </summary>
        public object GetListSourceFieldValue(string fieldName)
        {
            var row = grid.GetRow(ListSourceRowIndex);
            var property = row?.GetType().GetProperty(fieldName);
            return property?.GetValue(row);
        }
    }
}
