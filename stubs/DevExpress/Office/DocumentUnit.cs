// Stand-in for DevExpress.Office (DevExpress.Office.v18.2.Core): the measure unit of a document.
namespace DevExpress.Office
{
    public enum DocumentUnit
    {
        Document,
        Inch,
        Millimeter,
        Centimeter,
        Point
    }
}
