// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a forced page break inside a band.
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.UI
{
    public class XRPageBreak : XRControl
    {
        protected virtual void WriteContentToCore(XRWriteInfo writeInfo, VisualBrick brick)
        {
            writeInfo.InsertPageBreak(TopF);
        }

        internal void WriteContentTo(XRWriteInfo writeInfo)
        {
            WriteContentToCore(writeInfo, FillBrick(new VisualBrick()));
        }
    }
}
