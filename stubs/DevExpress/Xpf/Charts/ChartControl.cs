// Stand-in for DevExpress.Xpf.Charts (DevExpress.Xpf.Charts.v18.2): a chart keeps its diagram and data source; it draws nothing, so no point is ever hit.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
    public class ChartControl : Control
    {
        public XYDiagram2D Diagram { get; set; }

        public object DataSource { get; set; }

        /// <summary>
        /// Always gives a null SeriesPoint; DevExpress returns the point hit.
        /// </summary>
        public ChartHitInfo CalcHitInfo(Point point)
        {
            return new ChartHitInfo(null);
        }
    }
}
