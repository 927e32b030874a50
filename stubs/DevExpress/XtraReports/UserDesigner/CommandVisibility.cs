// Stand-in for DevExpress.XtraReports.UserDesigner (DevExpress.XtraReports.v18.2.Extensions): where a designer command is shown.
namespace DevExpress.XtraReports.UserDesigner
{
    public enum CommandVisibility
    {
        None,
        Verb,
        ContextMenu,
        All
    }
}
