// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): the page settings of a section.
namespace DevExpress.XtraRichEdit.API.Native
{
    public class SectionPage
    {
        public bool Landscape { get; set; }

        public System.Drawing.Printing.PaperKind PaperKind { get; set; } = System.Drawing.Printing.PaperKind.A4;
    }
}
