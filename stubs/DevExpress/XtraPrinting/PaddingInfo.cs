// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): inner distances of a control.
namespace DevExpress.XtraPrinting
{
    public struct PaddingInfo
    {
        public PaddingInfo(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; set; }

        public int Right { get; set; }

        public int Top { get; set; }

        public int Bottom { get; set; }

        public override string ToString()
        {
            return Left + ", " + Right + ", " + Top + ", " + Bottom;
        }
    }
}
