// Stand-in for System.Drawing.GraphicsUnit (System.Drawing.Common).
namespace System.Drawing
{
    public enum GraphicsUnit
    {
        World = 0,
        Display = 1,
        Pixel = 2,
        Point = 3,
        Inch = 4,
        Document = 5,
        Millimeter = 6
    }
}
