// Stand-in for DevExpress.XtraSpellChecker.Localization (DevExpress.SpellChecker.v18.2.Core): the ids of the spell checker's user texts.
namespace DevExpress.XtraSpellChecker.Localization
{
    public enum SpellCheckerStringId
    {
    }
}
