// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): asks for a value handed to a chart.
using System;

namespace DevExpress.Xpf.PivotGrid
{
    public class PivotCustomChartDataSourceDataEventArgs : EventArgs
    {
        public PivotChartItemType ItemType { get; set; }

        public object Value { get; set; }
    }
}
