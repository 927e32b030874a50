// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a named style of report controls.
using System.Drawing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public class XRControlStyle
    {
        public string Name { get; set; } = string.Empty;

        public Font Font { get; set; }

        public Color ForeColor { get; set; } = Color.Empty;

        public Color BackColor { get; set; } = Color.Empty;

        public Color BorderColor { get; set; } = Color.Empty;

        public float BorderWidth { get; set; }

        public BorderSide Borders { get; set; }

        public BorderDashStyle BorderDashStyle { get; set; }

        public PaddingInfo Padding { get; set; }

        public TextAlignment TextAlignment { get; set; }
    }
}
