// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): a group of bricks placed together on a page.
namespace DevExpress.XtraPrinting
{
    public class BrickContainer : CompositeBrick
    {
    }
}
