// Stand-in for DevExpress.XtraSpellChecker.Localization (DevExpress.SpellChecker.v18.2.Core): gives the spell checker's user texts.
using DevExpress.Utils.Localization;

namespace DevExpress.XtraSpellChecker.Localization
{
    public class SpellCheckerLocalizer : XtraLocalizer<SpellCheckerStringId>
    {
        public virtual string Language
        {
            get { return "Deutsch"; }
        }

        public override string GetLocalizedString(SpellCheckerStringId id)
        {
            return id.ToString();
        }
    }
}
