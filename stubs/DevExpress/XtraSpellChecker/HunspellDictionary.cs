// Stand-in for DevExpress.XtraSpellChecker (DevExpress.SpellChecker.v18.2.Core): plain state, no rendering.
namespace DevExpress.XtraSpellChecker
{
    public class HunspellDictionary : ISpellCheckerDictionary
    {
    }
}
