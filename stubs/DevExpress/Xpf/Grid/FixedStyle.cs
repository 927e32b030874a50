// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): where a column is fixed.
namespace DevExpress.Xpf.Grid
{
    public enum FixedStyle
    {
        None,
        Left,
        Right
    }
}
