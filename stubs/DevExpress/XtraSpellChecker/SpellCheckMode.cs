// Stand-in for DevExpress.XtraSpellChecker.SpellCheckMode (DevExpress.SpellChecker.v18.2.Core): when a spell checker checks.
namespace DevExpress.XtraSpellChecker
{
    public enum SpellCheckMode
    {
        OnDemand,
        AsYouType
    }
}
