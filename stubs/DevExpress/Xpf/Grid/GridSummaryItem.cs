// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): a summary of a grid column.
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    public class GridSummaryItem
    {
        public string FieldName { get; set; }

        public SummaryItemType SummaryType { get; set; }

        public string DisplayFormat { get; set; }
    }
}
