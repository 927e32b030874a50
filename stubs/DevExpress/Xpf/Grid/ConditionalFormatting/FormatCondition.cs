// Stand-in for DevExpress.Xpf.Grid.ConditionalFormatting (DevExpress.Xpf.Grid.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Grid.ConditionalFormatting
{
    public class FormatCondition : System.Windows.DependencyObject
    {
    }
}
