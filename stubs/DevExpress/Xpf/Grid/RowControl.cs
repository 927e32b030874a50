// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the lightweight element of a row; it makes the control of its cells.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public class RowControl : Control
    {
        public RowControl(RowData rowData)
        {
            RowData = rowData;
        }

        public RowData RowData { get; }

        protected virtual CellsControl CreateCellsControl(Func<RowData, IList<GridColumnData>> getCellDataFunc, Func<BandsLayoutBase, IList<BandBase>> getBandsFunc)
        {
            return new CellsControl(this, getCellDataFunc, getBandsFunc);
        }
    }
}
