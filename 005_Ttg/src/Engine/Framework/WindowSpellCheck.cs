using System.IO;
using System.Text;

namespace Jalbebex.Ttg.Engine.Framework
{
    public static class WindowsSpellCheck
    {
        #region Methoden

        /// <summary>
        /// Fügt ein Wort in das Wörterbuch (default.dic) von Windows. Wird für XAML-TextBox verwendet
        /// </summary>
        /// <param name="word">einzufügendes Wort</param>
        public static void AddWord(string word)
        {
            // add to German dictionary (Windows learns to recognize original spelling again.)
            AppendLine(Path.Combine(GetGermanFolder(), "default.dic"), word);
        }

        /// <summary>
        /// FÜgt ein Wort in die Ausschlussliste (default.exc) von Windows. Wird für XAML-TextBox verwendet.
        /// </summary>
        /// <param name="word">auszuschließendes Wort</param>
        public static void ExcludeWord(string word)
        {
            // Excluded words go to default.exc beside default.dic in the same folder.
            AppendLine(Path.Combine(GetGermanFolder(), "default.exc"), word);
        }

        private static string GetGermanFolder()
        {
            // Per-user roaming folder ApplicationData\Microsoft\Spelling\de-DE. CreateDirectory
            // also creates any missing parent folders.
            var appDataFolder =
                Path.Combine(
                    Path.Combine(
                        System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                        "Microsoft\\Spelling"), "de-DE");
            if (!Directory.Exists(appDataFolder))
                Directory.CreateDirectory(appDataFolder);
            return appDataFolder;
        }

        private static void AppendLine(string path, string line)
        {
            // Append creates the file if it is missing. UnicodeEncoding(false, true) writes
            // little-endian UTF-16, and StreamWriter adds the byte order mark only at position
            // zero, so later appends add none.
            using (var file = new FileStream(path, FileMode.Append, FileAccess.Write))
            using (var writer = new StreamWriter(file, new UnicodeEncoding(false, true)))
                writer.WriteLine(line);
        }

        #endregion
    }
}
