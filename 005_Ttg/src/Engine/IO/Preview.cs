/*
 * Builds archive file paths for per-person report documents and writes a DevExpress XtraReport to
 * such a path as PDF or RTF. GetTargetPath cleans each name part and places the file under
 * Folder.Archive, in one folder per year and term and one per tag and class. CreateArchiveDocument
 * creates the folder, removes any existing file and exports according to the file extension. On a
 * delete or export failure it shows an error dialog and returns.
 */
using System;
using System.IO;
using System.Linq;

using DevExpress.XtraPrinting;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Engine.IO
{
    public static partial class Preview
    {
        /// <summary>
        /// Gets an archive/preview target path.
        /// </summary>
        public static string GetTargetPath(ExportFormat exportFormat, string schoonYear, int term, string className, string lastName, string firstName, string tag, bool isHistoryMode)
        {
            // (1) Obtain path folders
            string documentFormat = Enum.GetName(typeof(ExportFormat), exportFormat).ToLower();

            // Slashes in the year become dashes so they cannot add folder levels; ?. passes a null
            // year on to the cleaning step unchanged.
            schoonYear = schoonYear?.Replace('/', '-');
            // Each part is passed by reference so CleanStringForIo can replace it before it is
            // joined into the path.
            CleanStringForIo(ref schoonYear);
            CleanStringForIo(ref tag);
            CleanStringForIo(ref className);
            CleanStringForIo(ref lastName);
            // For example, year X, term 1, tag T, class 5a, Last, First in history mode with a
            // format named Pdf yields Archive\X 1. Halbjahr\T Klasse 5a\Last, First -
            // Korrektur.pdf.
            CleanStringForIo(ref firstName);
            
            // (2) Form complete path
            return Path.Combine(Folder.Archive, schoonYear.Replace('/', '-') + " " + term + ". Halbjahr\\" + tag + " Klasse " + className + "\\" + lastName + ", " + firstName + (isHistoryMode ? " - Korrektur" : "") + "." + documentFormat);
        }

        public static void CreateArchiveDocument(DevExpress.XtraReports.UI.XtraReport report, string targetPath)
        {
            // (1) prepare directory
            string targetPathFolderPath = Path.GetDirectoryName(targetPath);

            if (!Directory.Exists(targetPathFolderPath))
            {
                Directory.CreateDirectory(targetPathFolderPath);
            }

            if (File.Exists(targetPath))
            {
                Exception exception = null;

                try
                {
                    // Attributes are reset first because File.Delete refuses read-only files.
                    File.SetAttributes(targetPath, FileAttributes.Normal);
                    File.Delete(targetPath);
                }
                catch (IOException exc)
                {
                    // A delete failure is logged and shown; the return leaves the old file in
                    // place and exports nothing.
                    Event.LogException(exc, true);
                    exception = exc;
                }
                catch (UnauthorizedAccessException exc)
                {
                    Event.LogException(exc, true);
                    exception = exc;
                }

                if (exception != null)
                {
                    Dialog.ShowError("Die Archivdatei konnte nicht erstellt werden", "Bitte vergewissern Sie sich, dass die Datei in keinem anderen Programm geöffnet ist und versuchen Sie es anschließend erneut.", exception, true, false);
                    return;
                }
            }
            
            // The format follows the case-sensitive extension. A path ending in neither .pdf nor
            // .rtf gets no export, though any existing file there has already been deleted.
            if (targetPath.EndsWith(".pdf"))
            {
                PdfExportOptions options = new PdfExportOptions();
                // PDF metadata: the producing application and its version, the company as author,
                // and the file name without extension as title.
                options.DocumentOptions.Application = EntryAssembly.Product + " v" + EntryAssembly.InformationalVersion;
                options.DocumentOptions.Author = Ttg.Text.Resources.Strings.Company;
                options.DocumentOptions.Title = Path.GetFileNameWithoutExtension(targetPath);

                try
                {
                    report.ExportToPdf(targetPath, options);
                }
                catch (UnauthorizedAccessException exc)
                {
                    // Export failures are shown to the user but, unlike delete failures, not
                    // logged.
                    Dialog.ShowError("Die Archivdatei konnte nicht erstellt werden", "Bitte vergewissern Sie sich, dass die Datei in keinem anderen Programm geöffnet ist und versuchen Sie es anschließend erneut.", exc, true, false);
                    return;
                }
                catch (IOException exc)
                {
                    Dialog.ShowError("Die Archivdatei konnte nicht erstellt werden", "Bitte vergewissern Sie sich, dass die Datei in keinem anderen Programm geöffnet ist und versuchen Sie es anschließend erneut.", exc, true, false);
                    return;
                }
            }
            
            if (targetPath.EndsWith(".rtf"))
            {
                // The whole report goes into one RTF file, page by page, with watermarks included.
                RtfExportOptions options = new RtfExportOptions { ExportMode = RtfExportMode.SingleFilePageByPage, ExportWatermarks = true };

                try
                {
                    report.ExportToRtf(targetPath, options);
                }
                catch (UnauthorizedAccessException exc)
                {
                    Dialog.ShowError("Die Archivdatei konnte nicht erstellt werden", "Bitte vergewissern Sie sich, dass die Datei in keinem anderen Programm geöffnet ist und versuchen Sie es anschließend erneut.", exc, true, false);
                    return;
                }
                catch (IOException exc)
                {
                    Dialog.ShowError("Die Archivdatei konnte nicht erstellt werden", "Bitte vergewissern Sie sich, dass die Datei in keinem anderen Programm geöffnet ist und versuchen Sie es anschließend erneut.", exc, true, false);
                }
            }
        }
    }
}
