using System.IO;
using System.Windows;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg
{
    public static partial class Program
    {
        /// <summary>
        /// Beendet das Programm mit dem angegebenen Rückgabewert, nach dem der Starter handelt
        /// (2: TLH to Go erneut starten).
        /// </summary>
        public static void Restart(int exitCode)
        {
            Application.Current.Shutdown(exitCode);
        }

        /// <summary>
        /// Löscht die zwischengespeicherten, zusammengesetzten Zeugnisvorlagen.
        /// </summary>
        public static void ClearTemplateCache()
        {
            foreach (var file in Directory.GetFiles(Folder.DynamicCache, "*.repx"))
            {
                File.Delete(file);
            }
        }
    }
}
