// Stand-in for DevExpress.Xpf.Printing (DevExpress.Xpf.Printing.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Printing
{
    public class PrintableControlLink
    {
    }
}
