// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Grid
{
    public enum UseLightweightTemplates
    {
    }
}
