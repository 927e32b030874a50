// Stand-in for DevExpress.Xpf.Office.UI.BarSplitButtonColorEditItem (DevExpress.Xpf.Office.v18.2): a colour choice (font, highlight, shading) in a ribbon.
using System.Windows.Media;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Office.UI
{
    public class BarSplitButtonColorEditItem : BarItem
    {
        public Color EditValue { get; set; } = Colors.Black;
    }
}
