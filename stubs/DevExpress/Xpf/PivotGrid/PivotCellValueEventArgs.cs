// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): asks for the value of a cell.
using System;

namespace DevExpress.Xpf.PivotGrid
{
    public class PivotCellValueEventArgs : EventArgs
    {
        public PivotGridField ColumnField { get; set; }

        public PivotGridField RowField { get; set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public FieldValueType RowValueType { get; set; }

        public FieldValueType ColumnValueType { get; set; }

        public object Value { get; set; }

        public bool Handled { get; set; }
    }
}
