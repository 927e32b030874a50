// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): the kind of a header value.
namespace DevExpress.Xpf.PivotGrid
{
    public enum FieldValueType
    {
        Value,
        Total,
        GrandTotal,
        CustomTotal
    }
}
