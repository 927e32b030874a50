// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): the panel of the cells of a row.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
    public class CellsControl : Panel
    {
        /// <summary>
        /// Both functions are ignored here, whereas DevExpress builds the cells from them.
        /// </summary>
        public CellsControl(RowControl rowControl, Func<RowData, IList<GridColumnData>> getCellDataFunc, Func<BandsLayoutBase, IList<BandBase>> getBandsFunc)
        {
            RowControl = rowControl;
        }

        public RowControl RowControl { get; }

        protected virtual FrameworkElement CreateChildCore(GridCellData cellData)
        {
            return new LightweightCellEditor(this) { RowData = cellData.RowData };
        }
    }
}
