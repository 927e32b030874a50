// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): whether a control's own settings win over its style.
namespace DevExpress.XtraReports.UI
{
    public class StylePriority
    {
        public bool UseFont { get; set; } = true;

        public bool UseTextAlignment { get; set; } = true;

        public bool UseBorders { get; set; } = true;
    }
}
