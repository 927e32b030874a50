// Stand-in for DevExpress.Xpf.Charts (DevExpress.Xpf.Charts.v18.2): a bar series and the members it takes its points from.
namespace DevExpress.Xpf.Charts
{
    public enum ScaleType
    {
        Auto,
        Qualitative,
        Numerical,
        DateTime
    }

    public class BarSideBySideSeries2D
    {
        public string DisplayName { get; set; }

        public object DataSource { get; set; }

        public string ArgumentDataMember { get; set; }

        public string ValueDataMember { get; set; }

        public ScaleType ArgumentScaleType { get; set; }

        public double BarWidth { get; set; }

        public bool? CrosshairEnabled { get; set; }

        public SimpleBar2DModel Model { get; set; }
    }
}
