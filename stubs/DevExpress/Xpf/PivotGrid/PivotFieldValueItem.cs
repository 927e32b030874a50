// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): a header item of a pivot grid.
namespace DevExpress.Xpf.PivotGrid
{
    public class PivotFieldValueItem
    {
        public object Value { get; set; }
    }
}
