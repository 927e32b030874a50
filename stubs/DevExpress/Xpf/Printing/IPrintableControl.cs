// Stand-in for DevExpress.Xpf.Printing (DevExpress.Xpf.Printing.v18.2): a control whose content a link can put into a document.
namespace DevExpress.Xpf.Printing
{
    public interface IPrintableControl
    {
    }
}
