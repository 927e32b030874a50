// Stand-in for DevExpress.Xpf.Reports.UserDesigner (DevExpress.Xpf.ReportDesigner.v18.2): the end-user report designer
// control; it keeps the opened report and designs nothing.
using System.Windows.Controls;
using DevExpress.XtraReports.UI;

namespace DevExpress.Xpf.Reports.UserDesigner
{
    public class ReportDesigner : Control
    {
        public XtraReport Report { get; private set; }

        public void OpenDocument(XtraReport report)
        {
            Report = report;
        }
    }
}
