// Stand-in for DevExpress.XtraRichEdit (DevExpress.RichEdit.v18.2.Core): tells that header or footer editing starts or ends.
using System;

namespace DevExpress.XtraRichEdit
{
    public class HeaderFooterEditingEventArgs : EventArgs
    {
    }
}
