// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): the brick of a table; its inner bricks are the rows.
namespace DevExpress.XtraPrinting
{
    public class TableBrick : PanelBrick
    {
    }
}
