// Stand-in for DevExpress.XtraRichEdit.SpellChecker (DevExpress.RichEdit.v18.2.Core): the spell-check controller of a rich text control.
namespace DevExpress.XtraRichEdit.SpellChecker
{
    public class RichEditSpellCheckController
    {
    }
}
