// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): a row of a table.
using System.Collections.Generic;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class TableRow
    {
        public List<TableCell> Cells { get; } = new List<TableCell>();
    }
}
