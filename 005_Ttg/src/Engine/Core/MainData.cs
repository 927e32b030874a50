/*
 * Resolves paths relative to the static data folder shipped with the program and reads, lists or
 * copies files from it. Every public member goes through GetPath, which joins Location with the
 * relative path after turning backslashes into the platform separator, so the backslash constants
 * of RelativeFolder work on any system. Location falls back to the MainData folder under
 * Folder.Bin until it is set. The copy methods create any missing destination folders first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg.Engine.Core
{
    /// <summary>
    /// Liest die statischen Daten, die mit dem Programm ausgeliefert werden (Ordner "MainData").
    /// Alle Pfade sind relativ zu diesem Ordner.
    /// </summary>
    public static class MainData
    {
        private static string location;

        /// <summary>
        /// Der Ordner der statischen Daten; ohne Angabe "MainData" im Programmordner.
        /// </summary>
        public static string Location
        {
            // Setting null restores the default, because the default is computed on every read
            // rather than stored.
            get { return location ?? Path.Combine(Folder.Bin, "MainData"); }
            set { location = value; }
        }

        public static bool FileExists(string relativePath)
        {
            return File.Exists(GetPath(relativePath));
        }

        public static void CopyFile(string relativePath, string destinationPath, bool overwrite = false)
        {
            var directory = Path.GetDirectoryName(destinationPath);
            // A bare file name has no directory part, so nothing needs to be created and the copy
            // goes to the working directory.
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            File.Copy(GetPath(relativePath), destinationPath, overwrite);
        }

        public static bool TryCopyFile(string relativePath, string destinationPath, bool overwrite = false)
        {
            try
            {
                CopyFile(relativePath, destinationPath, overwrite);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Event.LogException(ex, true);
                return false;
            }
        }

        public static void CopyDirectory(string relativePath, string destinationPath, bool overwrite = false)
        {
            var source = GetPath(relativePath);
            // Copies the whole tree recursively, keeping each file's path below the source folder;
            // empty subfolders are not recreated.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(destinationPath, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // Existing target files are kept unless overwrite is set; passing true to
                // File.Copy is safe here because that check has already been made.
                if (overwrite || !File.Exists(target)) File.Copy(file, target, true);
            }
        }

        /// <summary>
        /// Gibt die Dateien eines Ordners mit der angegebenen Endung zurück: relativ zu den statischen Daten
        /// oder als vollständige Pfade.
        /// </summary>
        public static IEnumerable<string> GetFileList(string relativePath, string extension, bool relative = false)
        {
            var folder = GetPath(relativePath);
            // A missing folder yields an empty list instead of an exception.
            if (!Directory.Exists(folder)) return Enumerable.Empty<string>();
            var files = Directory.GetFiles(folder, "*" + extension).OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
            // Relative results are relative to Location, not to the listed folder; for example,
            // listing "Views" gives entries such as "Views/a.xml" on a system that uses slashes.
            // ToList takes a snapshot so the sort runs once.
            return relative ? files.Select(f => Path.GetRelativePath(Location, f)).ToList() : files.ToList();
        }

        public static Stream LoadFile(string relativePath)
        {
            // The caller owns the returned stream and must dispose it.
            return File.OpenRead(GetPath(relativePath));
        }

        public static string LoadText(string relativePath)
        {
            return File.ReadAllText(GetPath(relativePath));
        }

        public static string[] LoadLines(string relativePath)
        {
            return File.ReadAllLines(GetPath(relativePath));
        }

        private static string GetPath(string relativePath)
        {
            return Path.Combine(Location, relativePath.Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    /// <summary>
    /// Die Unterordner der statischen Daten; sie entsprechen den Ordnern unter <see cref="Folder.DynamicData"/>.
    /// </summary>
    public static class RelativeFolder
    {
        public const string StaticViews = "Views";
        public const string StaticPalettes = "Palettes";
        public const string StaticTemplates = "Templates";
        /// <summary>
        /// Subfolders are written with backslashes; GetPath translates them for the running system.
        /// </summary>
        public const string StaticReportTemplates = StaticTemplates + "\\Reports";
        public const string StaticReportHeaderTemplates = StaticTemplates + "\\ReportHeaders";
        public const string StaticDocumentationTemplates = StaticTemplates + "\\Documentations";
        public const string StaticListTemplates = StaticTemplates + "\\Lists";
        public const string StaticLabelTemplates = StaticTemplates + "\\Labels";
    }
}
