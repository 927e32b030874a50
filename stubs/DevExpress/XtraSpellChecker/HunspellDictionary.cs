// Stand-in for DevExpress.XtraSpellChecker (DevExpress.SpellChecker.v18.2.Core): a Hunspell dictionary; the words are checked by WeCantSpell.Hunspell.
using System.Globalization;
using System.IO;
using WeCantSpell.Hunspell;

namespace DevExpress.XtraSpellChecker
{
    public class HunspellDictionary : ISpellCheckerDictionary
    {
        private WordList wordList;

        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

        public void LoadFromStream(Stream dictionaryStream, Stream affixStream)
        {
            wordList = WordList.CreateFromStreams(dictionaryStream, affixStream);
        }

        public bool FindWord(string word)
        {
            return wordList != null && wordList.Check(word);
        }

        public void Clear()
        {
            wordList = null;
        }
    }
}
