// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): a cell of a table row.
namespace DevExpress.XtraRichEdit.API.Native
{
    public class TableCell
    {
        public TableCell(DocumentRange range)
        {
            Range = range;
        }

        public DocumentRange Range { get; }
    }
}
