// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): alignment of text in a control.
namespace DevExpress.XtraPrinting
{
    public enum TextAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        TopJustify,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        MiddleJustify,
        BottomLeft,
        BottomCenter,
        BottomRight,
        BottomJustify
    }
}
