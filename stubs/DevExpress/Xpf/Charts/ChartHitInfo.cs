// Stand-in for DevExpress.Xpf.Charts (DevExpress.Xpf.Charts.v18.2): what lies under a point of a chart.
namespace DevExpress.Xpf.Charts
{
    public class ChartHitInfo
    {
        public ChartHitInfo(SeriesPoint seriesPoint)
        {
            SeriesPoint = seriesPoint;
        }

        public SeriesPoint SeriesPoint { get; }
    }
}
