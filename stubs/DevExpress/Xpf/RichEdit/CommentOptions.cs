// Stand-in for DevExpress.Xpf.RichEdit (DevExpress.Xpf.RichEdit.v18.2): the comment options of a rich text editor.
using DevExpress.XtraRichEdit;

namespace DevExpress.Xpf.RichEdit
{
    public class CommentOptions
    {
        public string Author { get; set; }

        public bool ShowAllAuthors { get; set; }

        public RichEditCommentVisibility Visibility { get; set; }
    }
}
