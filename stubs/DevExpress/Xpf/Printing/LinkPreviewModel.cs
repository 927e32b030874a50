// Stand-in for DevExpress.Xpf.Printing (DevExpress.Xpf.Printing.v18.2): the preview model of a link; printing goes to the overridable print methods.
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Printing
{
    public class LinkPreviewModel
    {
        public LinkPreviewModel(LinkBase link)
        {
            Link = link;
        }

        public LinkBase Link { get; }

        public PrintingSystemBase PrintingSystem
        {
            get { return Link?.PrintingSystem; }
        }

        protected virtual void Print(object parameter)
        {
        }

        protected virtual void PrintDirect(object parameter)
        {
        }
    }
}
