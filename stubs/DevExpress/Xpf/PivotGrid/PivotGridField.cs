// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): a field of a pivot grid.
namespace DevExpress.Xpf.PivotGrid
{
    public class PivotGridField
    {
        public string FieldName { get; set; }
    }
}
