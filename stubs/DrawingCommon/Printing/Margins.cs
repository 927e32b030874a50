// Stand-in for System.Drawing.Printing.Margins (System.Drawing.Common): the four page margins.
namespace System.Drawing.Printing
{
    public class Margins
    {
        public Margins()
            : this(100, 100, 100, 100)
        {
        }

        public Margins(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        /// <summary>
        /// Negative values are accepted here; System.Drawing's Margins throws.
        /// </summary>
        public int Left { get; set; }

        public int Right { get; set; }

        public int Top { get; set; }

        public int Bottom { get; set; }
    }
}
