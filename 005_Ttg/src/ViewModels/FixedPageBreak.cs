/*
 * A report page break that always breaks at a position given at construction.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;

namespace Jalbebex.Ttg.ViewModels
{
    public sealed class FixedPageBreak : XRPageBreak 
    {
        private readonly float fixedTop;
        
        public FixedPageBreak(float fixedTop)
        {
            this.fixedTop = fixedTop;
        }

        protected override void WriteContentToCore(XRWriteInfo writeInfo, VisualBrick brick)
        {
            // Breaks at fixedTop without using the brick or calling the base method.
            writeInfo.InsertPageBreak(fixedTop);
        }
    }
}
