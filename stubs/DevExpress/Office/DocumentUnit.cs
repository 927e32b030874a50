// Stand-in for DevExpress.Office (DevExpress.Office.v18.2.Core): plain state, no rendering.
namespace DevExpress.Office
{
    public enum DocumentUnit
    {
    }
}
