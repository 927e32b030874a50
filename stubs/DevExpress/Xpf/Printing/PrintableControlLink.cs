// Stand-in for DevExpress.Xpf.Printing (DevExpress.Xpf.Printing.v18.2): the link of a printable control with its page header and footer templates.
using System.Windows;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Printing
{
    public class PrintableControlLink : LinkBase
    {
        public PrintableControlLink(IPrintableControl printableControl)
        {
            PrintableControl = printableControl;
        }

        public IPrintableControl PrintableControl { get; }

        public object PageHeaderData { get; set; }

        public DataTemplate PageHeaderTemplate { get; set; }

        public DataTemplate PageFooterTemplate { get; set; }

        public VerticalContentSplitting VerticalContentSplitting { get; set; }
    }
}
