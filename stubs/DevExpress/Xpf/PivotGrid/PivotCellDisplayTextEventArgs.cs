// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): asks for the text of a cell.
using System;

namespace DevExpress.Xpf.PivotGrid
{
    public class PivotCellDisplayTextEventArgs : EventArgs
    {
        public object Value { get; set; }

        public string DisplayText { get; set; }

        public bool Handled { get; set; }
    }
}
