// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): the margins of a page.
namespace DevExpress.XtraPrinting
{
    public class MarginsF
    {
        public MarginsF(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Right { get; set; }

        public float Top { get; set; }

        public float Bottom { get; set; }
    }
}
