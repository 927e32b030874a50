// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): the visual items of a pivot grid: its last-level headers and their sizes.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Xpf.PivotGrid
{
    public class PivotGridData
    {
        public PivotVisualItems VisualItems { get; } = new PivotVisualItems();
    }
}
