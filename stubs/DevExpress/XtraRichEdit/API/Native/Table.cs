// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): a table of a document; the plain-text document holds none.
using System.Collections.Generic;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class Table
    {
        public List<TableRow> Rows { get; } = new List<TableRow>();
    }
}
