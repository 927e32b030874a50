// Stand-in for DevExpress.Xpf.Charts (DevExpress.Xpf.Charts.v18.2): a two-dimensional diagram holding series.
using System.Collections.ObjectModel;

namespace DevExpress.Xpf.Charts
{
    public class XYDiagram2D
    {
        public ObservableCollection<BarSideBySideSeries2D> Series { get; } = new ObservableCollection<BarSideBySideSeries2D>();
    }
}
