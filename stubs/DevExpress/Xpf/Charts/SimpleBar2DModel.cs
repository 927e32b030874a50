// Stand-in for DevExpress.Xpf.Charts (DevExpress.Xpf.Charts.v18.2): the look of a bar.
namespace DevExpress.Xpf.Charts
{
    public class SimpleBar2DModel
    {
    }
}
