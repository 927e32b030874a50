// Stand-in for DevExpress.XtraSpellChecker.Localization (DevExpress.SpellChecker.v18.2.Core): plain state, no rendering.
namespace DevExpress.XtraSpellChecker.Localization
{
    public enum SpellCheckerStringId
    {
    }
}
