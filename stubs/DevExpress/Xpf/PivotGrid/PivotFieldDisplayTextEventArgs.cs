// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): asks for the text of a header value.
using System;

namespace DevExpress.Xpf.PivotGrid
{
    public class PivotFieldDisplayTextEventArgs : EventArgs
    {
        public FieldValueType ValueType { get; set; }

        public object Value { get; set; }

        public string DisplayText { get; set; }
    }
}
