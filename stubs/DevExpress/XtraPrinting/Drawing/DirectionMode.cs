// Stand-in for DevExpress.XtraPrinting.Drawing (DevExpress.Printing.v18.2.Core): direction of a watermark text.
namespace DevExpress.XtraPrinting.Drawing
{
    public enum DirectionMode
    {
        Horizontal,
        ForwardDiagonal,
        Vertical,
        BackwardDiagonal
    }
}
