// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): a range of characters in a document.
namespace DevExpress.XtraRichEdit.API.Native
{
    /// <summary>
    /// An interface in DevExpress; here a class built directly from a start and a length.
    /// </summary>
    public class DocumentRange
    {
        public DocumentRange(int start, int length)
        {
            Start = new DocumentPosition(start);
            End = new DocumentPosition(start + length);
            Length = length;
        }

        public DocumentPosition Start { get; }

        public DocumentPosition End { get; }

        public int Length { get; }

        public bool Contains(DocumentPosition position)
        {
            return position.ToInt() >= Start.ToInt() && position.ToInt() <= End.ToInt();
        }
    }
}
