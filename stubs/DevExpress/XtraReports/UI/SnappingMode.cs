// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): how controls snap in the designer.
namespace DevExpress.XtraReports.UI
{
    public enum SnappingMode
    {
        None,
        SnapLines,
        SnapToGrid,
        SnapToGridAndSnapLines
    }
}
