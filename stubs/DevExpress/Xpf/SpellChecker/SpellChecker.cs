// Stand-in for DevExpress.Xpf.SpellChecker (DevExpress.Xpf.SpellChecker.v18.2): holds the dictionaries of a language;
// it underlines nothing and shows no dialog.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using DevExpress.XtraSpellChecker;

namespace DevExpress.Xpf.SpellChecker
{
    public class SpellChecker : IDisposable
    {
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        public Collection<ISpellCheckerDictionary> Dictionaries { get; } = new Collection<ISpellCheckerDictionary>();

        public SpellCheckMode SpellCheckMode { get; set; }

        public void Dispose()
        {
            Dictionaries.Clear();
        }
    }
}
