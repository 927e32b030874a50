// Stand-in for DevExpress.Utils (DevExpress.Data.v18.2): horizontal alignment of text.
namespace DevExpress.Utils
{
    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far
    }
}
