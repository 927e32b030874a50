// Stand-in for DevExpress.XtraPrinting.NativeBricks (DevExpress.Printing.v18.2.Core): the brick of a table row.
namespace DevExpress.XtraPrinting.NativeBricks
{
    public class RowBrick : PanelBrick
    {
    }
}
