// Stand-in for DevExpress.Data (DevExpress.Data.v18.2): the kind of a summary.
namespace DevExpress.Data
{
    public enum SummaryItemType
    {
        Sum,
        Min,
        Max,
        Count,
        Average,
        Custom,
        None
    }
}
