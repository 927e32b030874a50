// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): a character position in a document.
namespace DevExpress.XtraRichEdit.API.Native
{
    public class DocumentPosition
    {
        private readonly int position;

        public DocumentPosition(int position)
        {
            this.position = position;
        }

        public int ToInt()
        {
            return position;
        }

        /// <summary>
        /// Null when made by CreatePosition; DevExpress returns the owning document.
        /// </summary>
        public SubDocument BeginUpdateDocument()
        {
            return Owner;
        }

        public void EndUpdateDocument(SubDocument document)
        {
        }

        internal SubDocument Owner { get; set; }
    }
}
