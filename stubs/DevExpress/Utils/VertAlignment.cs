// Stand-in for DevExpress.Utils (DevExpress.Data.v18.2): vertical alignment of text.
namespace DevExpress.Utils
{
    public enum VertAlignment
    {
        Default,
        Top,
        Center,
        Bottom
    }
}
