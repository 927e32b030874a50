// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a picture control.
using System.Drawing;

namespace DevExpress.XtraReports.UI
{
    public class XRPictureBox : XRControl
    {
        public Image Image { get; set; }
    }
}
