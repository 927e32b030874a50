// Stand-in for DevExpress.XtraSpellChecker (DevExpress.SpellChecker.v18.2.Core): a dictionary that knows words of one language.
using System.Globalization;

namespace DevExpress.XtraSpellChecker
{
    public interface ISpellCheckerDictionary
    {
        CultureInfo Culture { get; set; }

        bool FindWord(string word);

        void Clear();
    }
}
