// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): the built document of a report: its pages, editing fields and watermark. Nothing is sent to a printer.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.XtraPrinting
{
    public class PrintingSystemBase : Component
    {
        public event EventHandler AfterBuildPages;

        public event EventHandler<EditingFieldEventArgs> EditingFieldChanged;

        public List<Page> Pages { get; } = new List<Page>();

        public List<EditingField> EditingFields { get; } = new List<EditingField>();

        public PageWatermark Watermark { get; } = new PageWatermark();

        public bool ContinuousPageNumbering { get; set; } = true;

        internal void RaiseAfterBuildPages()
        {
            AfterBuildPages?.Invoke(this, EventArgs.Empty);
        }
    }
}
