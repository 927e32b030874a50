// Stand-in for DevExpress.Xpf.Docking.LayoutPanel (DevExpress.Xpf.Docking.v18.2): a captioned pane of a dock layout that can be closed.
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class LayoutPanel : ContentControl
    {
        public object Caption { get; set; }

        public bool ShowCaption { get; set; } = true;

        public double ItemWidth { get; set; } = double.NaN;

        public bool Closed
        {
            get { return Visibility != System.Windows.Visibility.Visible; }
            set { Visibility = value ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible; }
        }
    }
}
