// Stand-in for DevExpress.Xpf.RichEdit (DevExpress.Xpf.RichEdit.v18.2): the options of a rich text editor.
using DevExpress.XtraRichEdit;

namespace DevExpress.Xpf.RichEdit
{
    public class RichEditControlOptions
    {
        public CommentOptions Comments { get; } = new CommentOptions();
    }
}
