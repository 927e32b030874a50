// Stand-in for DevExpress.XtraReports.Native (DevExpress.XtraReports.v18.2): collects the page breaks a band asks for while the document is built.
using System.Collections.Generic;

namespace DevExpress.XtraReports.Native
{
    public class XRWriteInfo
    {
        internal List<float> PageBreaks { get; } = new List<float>();

        public void InsertPageBreak(float position)
        {
            PageBreaks.Add(position);
        }
    }
}
