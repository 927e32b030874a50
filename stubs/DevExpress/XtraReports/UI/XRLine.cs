// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a line control.
namespace DevExpress.XtraReports.UI
{
    public enum LineDirection
    {
        Horizontal,
        Vertical,
        Slant,
        BackSlant
    }

    public class XRLine : XRControl
    {
        public int LineWidth { get; set; } = 1;

        public LineDirection LineDirection { get; set; }
    }
}
