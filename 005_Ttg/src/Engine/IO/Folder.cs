/*
 * Resolves the application's folders from the location of the executing assembly, which is looked
 * up again on each access. Bin is the 'Bin' subfolder next to the assembly, or the assembly folder
 * itself, and Root is Bin's parent. When Root holds a 'Data' folder the install is portable, and
 * data, backup, cache, temp, update and teamwork folders live under Root; otherwise they live
 * under LocalAppData, which app settings can redirect to the roaming profile or a custom path.
 * Most getters create their folder on use, while the Obsolete ones throw InvalidStateException
 * when it is missing. Copy mirrors one folder tree into another.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using static System.Environment;

namespace Jalbebex.Ttg.Engine.IO
{
    public static class Folder
    {
        /// <summary>
        /// Fallback path for GetExecutingAssemblyLocation when Assembly.Location is empty; in that
        /// case it has to be set before any folder property is read.
        /// </summary>
        public static string Location;

        /// <summary>
        /// True only when the setting is exactly "True"; the comparison with bool.TrueString is
        /// case-sensitive, so "true" or a missing key leave roaming off. It is read once, when the
        /// class is initialized.
        /// </summary>
        public static readonly bool UseRoaming = ConfigurationManager.AppSettings["UseRoaming"] == bool.TrueString;
        /// <summary>
        /// Null when the key is absent; LocalAppData ignores it unless it is non-blank and the
        /// folder exists.
        /// </summary>
        public static readonly string CustomAppDataPath = ConfigurationManager.AppSettings["CustomAppDataPath"];

        public static string Bin
        {
            get
            {
                string directory = Path.GetDirectoryName(GetExecutingAssemblyLocation());
                string path = Path.Combine(directory, "Bin");

                // Falls back to the assembly folder when no Bin subfolder exists, so both layouts
                // resolve.
                if (!Directory.Exists(path))
                {
                    path = directory;
                }

                return path;
            }
        }

        public static string Root
        {
            get
            {
                // For example, Bin at C:\App\Bin gives Root C:\App. If the assembly sits in a
                // drive root with no Bin folder, Bin is that root, it has no parent, and this
                // throws.
                DirectoryInfo binary = new DirectoryInfo(Bin);

                if (binary.Parent == null)
                {
                    throw new InvalidStateException("TLH to Go kann in diesem Verzeichnis nicht ausgeführt werden.");
                }

                return binary.Parent.FullName;
            }
        }

        /// <summary>
        /// Determines if the <see cref="Root"/> folder contains a subfolder named 'Data'.
        /// </summary>
        public static bool IsPortable => Directory.Exists(Path.Combine(Root, "Data"));

        // Dynamic Locations -------------

        public static string DynamicData
        {
            get
            {
                // IsPortable is checked on every call, so adding or removing Root\Data switches
                // all dynamic folders at once.
                string path = (IsPortable ? Path.Combine(Root, "Data") : Path.Combine(LocalAppData, "Data"));
            
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicPreviousData
        {
            get
            {
                // Unlike the other dynamic folders, this one is only located, never created.
                return IsPortable ? Path.Combine(Root, "PreviousData") : Path.Combine(LocalAppData, "PreviousData");
            }
        }

        public static string DynamicBackups
        {
            get
            {
                string path = IsPortable ? Path.Combine(Root, "Backups") : Path.Combine(LocalAppData, "Backups");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicCache
        {
            get
            {
                string path = IsPortable ? Path.Combine(Root, "Cache") : Path.Combine(LocalAppData, "Cache");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicPalettes
        {
            get
            {
                // Subfolders of Data go through DynamicData, which creates Data first.
                string path = Path.Combine(DynamicData, "Palettes");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicCheckedReports
        {
            get
            {
                string path = Path.Combine(DynamicData, "CheckedReports");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }
    
        public static string Temp
        {
            get
            {
                string path = IsPortable ? Path.Combine(Root, "Temp") : Path.Combine(LocalAppData, "Temp");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string Noon
        {
            get
            {
                // Both locations use a subfolder named 'Teamwork'.
                string path = IsPortable ? Path.Combine(Root, "Teamwork") : Path.Combine(LocalAppData, "Teamwork");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string Update
        {
            get
            {
                string path = IsPortable ? Path.Combine(Root, "Update") : Path.Combine(LocalAppData, "Update");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string Archive
        {
            get
            {
                // This does not follow LocalAppData: non-portable installs use a product subfolder
                // of the user's Documents folder, portable ones use Root, and 'Archiv' is added
                // below either.
                string documentsRoot = Path.Combine(GetFolderPath(SpecialFolder.Personal), "TLH to Go");
                string path = Path.Combine(IsPortable ? Root : documentsRoot, "Archiv");
                
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        // Static Locations -------------

        public static string StaticDataObsolete
        {
            get
            {
                // Repeats the Bin lookup, then requires 'MainData' below it, throwing instead of
                // creating it.
                string directory = Path.GetDirectoryName(GetExecutingAssemblyLocation());
                string path = Path.Combine(directory, "Bin");

                if (!Directory.Exists(path))
                {
                    path = directory;
                }

                string value = Path.Combine(path, "MainData");

                if (!Directory.Exists(value))
                {
                    throw new InvalidStateException("Das Arbeitsverzeichnis 'MainData' fehlt.");
                }

                return value;
            }
        }

        public static string LocalAppData
        {
            get
            {
                // The base is roaming or local application data unless a usable custom path is
                // set. The vendor and product subfolder is always appended, so a custom path is a
                // parent, not the final folder.
                string path = GetFolderPath(UseRoaming ? SpecialFolder.ApplicationData : SpecialFolder.LocalApplicationData);

                if (!string.IsNullOrWhiteSpace(CustomAppDataPath) && Directory.Exists(CustomAppDataPath))
                {
                    path = CustomAppDataPath;
                }

                return Path.Combine(path, "Examplesoft\\TLH to Go");
            }
        }

        public static string DynamicViews
        {
            get
            {
                string path = Path.Combine(DynamicData, "Views");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicConditions
        {
            get
            {
                string path = Path.Combine(DynamicData, "Conditions");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicLists
        {
            get
            {
                string path = Path.Combine(DynamicData, "Lists");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string StaticListsObsolete
        {
            get
            {
                // The Obsolete folders build on StaticDataObsolete, so a missing MainData throws
                // there before this subfolder is checked.
                string path = Path.Combine(StaticDataObsolete, "Lists");

                if (!Directory.Exists(path))
                {
                    throw new InvalidStateException("Das Arbeitsverzeichnis 'MainData\\Lists' fehlt.");
                }

                return path;
            }
        }

        public static string StaticTemplatesObsolete
        {
            get
            {
                string path = Path.Combine(StaticDataObsolete, "Templates");

                if (!Directory.Exists(path))
                {
                    throw new InvalidStateException("Das Arbeitsverzeichnis 'MainData\\Templates' fehlt.");
                }

                return path;
            }
        }

        public static string DynamicTemplates
        {
            get
            {
                // Template folders nest under DynamicData\Templates; reading a nested property
                // creates each missing level through the getters it calls.
                string path = Path.Combine(DynamicData, "Templates");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicCheckedReportTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "CheckedReports");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicColumbusData
        {
            get
            {
                // Stored in the 'LearningDevelopment' subfolder of DynamicData.
                string path = Path.Combine(DynamicData, "LearningDevelopment");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicColumbusTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "LearningDevelopment");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string StaticCheckedReportTemplatesObsolete
        {
            get
            {
                // Each level is checked by its own getter, so the exception names the first
                // missing folder on the path.
                string path = Path.Combine(StaticTemplatesObsolete, "CheckedReports");

                if (!Directory.Exists(path))
                {
                    throw new InvalidStateException("Das Arbeitsverzeichnis 'MainData\\Templates\\CheckedReports' fehlt.");
                }

                return path;
            }
        }

        public static string DynamicReportTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "Reports");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicReportHeaderTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "ReportHeaders");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicReportGradesBlockTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "ReportGradesBlocks");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicReportFooterTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "ReportFooters");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string StaticReportFooterTemplatesObsolete
        {
            get
            {
                string path = Path.Combine(StaticTemplatesObsolete, "ReportFooters");

                if (!Directory.Exists(path))
                {
                    throw new InvalidStateException("Das Arbeitsverzeichnis 'MainData\\Templates\\ReportFooters' fehlt.");
                }

                return path;
            }
        }

        public static string DynamicReferenceTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "References");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicDocumentationTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "Documentations");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string StaticReferenceTemplatesObsolete
        {
            get
            {
                string path = Path.Combine(StaticTemplatesObsolete, "References");

                if (!Directory.Exists(path))
                {
                    throw new InvalidStateException("Das Arbeitsverzeichnis 'MainData\\Templates\\References' fehlt.");
                }

                return path;
            }
        }

        public static string DynamicListTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "Lists");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        public static string DynamicLabelTemplates
        {
            get
            {
                string path = Path.Combine(DynamicTemplates, "Labels");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;
            }
        }

        private static string GetExecutingAssemblyLocation()
        {
            // Location is empty when the assembly was not loaded from a file, for example from a
            // byte array; then the preset Location field is used.
            string value = Assembly.GetExecutingAssembly().Location;

            if (string.IsNullOrEmpty(value))
            {
                value = Location;
            }

            return value;
        }

        public static void Copy(
            string sourceFolder,
            string targetFolder,
            bool overwrite = false,
            bool includeSubdirectories = true)
        {
            // The target is created first, so it exists even when the source has no files or
            // subfolders.
            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }

            if (includeSubdirectories)
            {
                // The whole directory tree is recreated first, so empty source folders also appear
                // and every file below has a folder to land in.
                foreach (string folder in Directory.GetDirectories(sourceFolder, "*", SearchOption.AllDirectories))
                {
                    // Target paths come from replacing the sourceFolder text with targetFolder.
                    // For example, source C:\a and target D:\b map C:\a\x\f.txt to D:\b\x\f.txt.
                    // Every occurrence of the source text in the path is replaced.
                    string targetFolderPath = folder.Replace(sourceFolder, targetFolder);

                    if (!Directory.Exists(targetFolderPath))
                    {
                        Directory.CreateDirectory(targetFolderPath);
                    }
                }
            }
            
            // Without includeSubdirectories only top-level files are copied, which matches the
            // skipped folder step.
            foreach (string fileName in Directory.GetFiles(sourceFolder, "*.*", includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                string targetFilePath = fileName.Replace(sourceFolder, targetFolder);

                // Copies when the target is missing or overwrite is set. With overwrite false,
                // existing files are kept, and File.Copy is never asked to replace one.
                if (!File.Exists(targetFilePath) | overwrite)
                {
                    File.Copy(fileName, targetFilePath, overwrite);
                }
            }
        }
    }
}
