// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): the sizes of the header items.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Xpf.PivotGrid
{
    public class PivotCellSizeProvider
    {
        private readonly Dictionary<PivotFieldValueItem, Size> sizes = new Dictionary<PivotFieldValueItem, Size>();

        public Size GetLastLevelItemSize(PivotFieldValueItem item)
        {
            Size size;
            return sizes.TryGetValue(item, out size) ? size : new Size(0, 0);
        }

        public void SetItemSize(PivotFieldValueItem item, Size size)
        {
            sizes[item] = size;
        }
    }
}
