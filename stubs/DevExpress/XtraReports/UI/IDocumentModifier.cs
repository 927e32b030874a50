// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): changes the built pages of a report.
using System.Collections.Generic;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public interface IDocumentModifier
    {
        void AddPages(IEnumerable<Page> pages);
    }
}
