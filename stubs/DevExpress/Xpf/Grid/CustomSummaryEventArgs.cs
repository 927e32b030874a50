// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): asks for the value of a custom summary.
using System;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    public class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryEventArgs(GridSummaryItem item, bool isTotalSummary)
        {
            Item = item;
            IsTotalSummary = isTotalSummary;
        }

        public GridSummaryItem Item { get; }

        public bool IsTotalSummary { get; }

        public CustomSummaryProcess SummaryProcess { get; set; }

        public object FieldValue { get; set; }

        public object TotalValue { get; set; }
    }
}
