// Stand-in for DevExpress.XtraSpellChecker (DevExpress.SpellChecker.v18.2.Core): a user word list, one word a line, with the alphabet of its language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DevExpress.XtraSpellChecker
{
    public class SpellCheckerCustomDictionary : ISpellCheckerDictionary
    {
        private readonly HashSet<string> words = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);

        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

        public Encoding Encoding { get; set; } = Encoding.Default;

        public string DictionaryPath { get; set; }

        public string AlphabetPath { get; set; }

        public string Alphabet { get; private set; } = string.Empty;

        public void Load()
        {
            using (var dictionary = File.OpenRead(DictionaryPath))
            using (var alphabet = File.OpenRead(AlphabetPath))
                Load(dictionary, alphabet);
        }

        public void Load(Stream dictionaryStream, Stream alphabetStream)
        {
            words.Clear();
            using (var reader = new StreamReader(dictionaryStream, Encoding, true, 1024, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                        words.Add(line.Trim());
                }
            }
            using (var reader = new StreamReader(alphabetStream, Encoding, true, 1024, true))
                Alphabet = reader.ReadToEnd().Trim();
        }

        public bool FindWord(string word)
        {
            return words.Contains(word);
        }

        public void Clear()
        {
            words.Clear();
        }
    }
}
