// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): prints a built document; this stand-in has no print engine, so nothing reaches a printer.
using System;

namespace DevExpress.XtraPrinting
{
    public class PrintTool : IDisposable
    {
        public PrintTool(PrintingSystemBase printingSystem)
        {
            PrintingSystem = printingSystem;
        }

        public PrintingSystemBase PrintingSystem { get; }

        public bool? PrintDialog()
        {
            return false;
        }

        public void Print()
        {
        }

        public void Dispose()
        {
        }
    }
}
