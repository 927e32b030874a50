// Stand-in for DevExpress.XtraRichEdit.SpellChecker (DevExpress.RichEdit.v18.2.Core): plain state, no rendering.
namespace DevExpress.XtraRichEdit.SpellChecker
{
    public class RichEditSpellCheckController
    {
    }
}
