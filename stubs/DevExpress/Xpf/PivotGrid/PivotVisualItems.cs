// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): the last-level header items of a pivot grid.
using System.Collections.Generic;

namespace DevExpress.Xpf.PivotGrid
{
    public class PivotVisualItems
    {
        private readonly List<PivotFieldValueItem> columnItems = new List<PivotFieldValueItem>();
        private readonly List<PivotFieldValueItem> rowItems = new List<PivotFieldValueItem>();

        public PivotCellSizeProvider CellSizeProvider { get; } = new PivotCellSizeProvider();

        /// <summary>
        /// Both lists stay empty in this stub, so counts are 0 and any index throws.
        /// </summary>
        public int GetLastLevelItemCount(bool isColumn)
        {
            return (isColumn ? columnItems : rowItems).Count;
        }

        public PivotFieldValueItem GetLastLevelItem(bool isColumn, int index)
        {
            return (isColumn ? columnItems : rowItems)[index];
        }
    }
}
