// Stand-in for DevExpress.Data (DevExpress.Data.v18.2): the stage of a custom summary calculation.
namespace DevExpress.Data
{
    public enum CustomSummaryProcess
    {
        Start,
        Calculate,
        Finalize
    }
}
