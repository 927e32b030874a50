// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): tells which editing field was changed.
using System;

namespace DevExpress.XtraPrinting
{
    public class EditingFieldEventArgs : EventArgs
    {
        public EditingFieldEventArgs(EditingField editingField)
        {
            EditingField = editingField;
        }

        public EditingField EditingField { get; }
    }
}
