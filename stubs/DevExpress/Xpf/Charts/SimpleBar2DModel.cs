// Stand-in for DevExpress.Xpf.Charts (DevExpress.Xpf.Charts.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Charts
{
    public class SimpleBar2DModel : System.Windows.DependencyObject
    {
    }
}
