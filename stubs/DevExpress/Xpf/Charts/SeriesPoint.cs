// Stand-in for DevExpress.Xpf.Charts (DevExpress.Xpf.Charts.v18.2): a point of a series.
namespace DevExpress.Xpf.Charts
{
    public class SeriesPoint
    {
        public SeriesPoint(BarSideBySideSeries2D series)
        {
            Series = series;
        }

        public BarSideBySideSeries2D Series { get; }
    }
}
