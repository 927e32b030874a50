// Stand-in for DevExpress.Xpf.Docking.LayoutPanel (DevExpress.Xpf.Docking.v18.2): a captioned pane of a dock layout that can be closed.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class LayoutPanel : ContentControl
    {
        public object Caption { get; set; }

        public bool ShowCaption { get; set; } = true;

        public GridLength ItemWidth { get; set; }

        /// <summary>
        /// Unlike DevExpress, closing here only collapses the panel in place.
        /// </summary>
        public bool Closed
        {
            get { return Visibility != Visibility.Visible; }
            set { Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }
    }
}
