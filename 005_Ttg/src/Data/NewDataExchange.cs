/*
 * Moves students, their school classes, subjects, ratings, text modules and related files between
 * installations as a zip archive. Export turns each business object into a Row of Column elements
 * by reflection (GenerateRowXml), compresses and encrypts the whole XML into one database entry,
 * and copies attachment, documentation, record, report and template files in as further entries.
 * Import checks the archive token and version, then decrypts and decompresses the database entry.
 * It rebuilds objects with GenerateBusinessObject and relinks their references by Guid against
 * tables read earlier in the document. Merge writes imported students and ratings into the
 * repositories, matching existing objects by equality, and takes lists of the same types Import
 * returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Compression;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Extensions;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Network;
using Jalbebex.Ttg.Engine.Security;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.IO;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Data
{
    /// <summary>
    /// Stateless helper; every member is static and works only on the arguments it is given plus
    /// the repositories and folders it reads.
    /// </summary>
    public static class NewDataExchange
    {
        #region Constants

        /// <summary>
        /// Extension of exchange files; the sync path that Import checks for, "Temp\\Sync.ttgexp",
        /// uses the same extension.
        /// </summary>
        public const string DefaultExtension = ".ttgexp";
        /// <summary>
        /// Archive entry that holds the encrypted XML tables; Import treats its absence as a sign
        /// that the file is a backup rather than an exchange file.
        /// </summary>
        private const string DatabaseFileName = "Database.bin";

        #endregion // Constants

        #region Methods

        /// <summary>
        /// Tables are written in the order school classes, students, subjects, ratings, text
        /// modules. Import resolves a student's class and a rating's student and subject only
        /// against lists filled from earlier tables, so reordering these blocks would leave those
        /// references null after import. The archive itself is written only after all rows are
        /// built.
        /// </summary>
        public static void Export(Stream zipStream, IList<Student> students, IList<Subject> subjects, IList<Rating> ratings, IList<TextModule> textModules, IList<TemplateInfo> templates, Func<Type, string, bool> propertyFilter = null, bool exportDocumentation = false, bool exportRecords = false, bool exportReport = false, bool showMessages = true, string exportNote = null)
        {
            Release.Validate<ArgumentNullException>(students != null);
            Release.Validate<ArgumentNullException>(ratings != null);
            Release.Validate<ArgumentNullException>(textModules != null);
            Release.Require<PathNotValidException>(zipStream != null);
            // The declaration fixes UTF-8, which matches the Encoding.UTF8 bytes that are
            // compressed and encrypted below.
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));

            XElement tablesElement = new XElement("Tables");

            // The dialog stays null when showMessages is false, so every progress step below is
            // guarded by the same flag.
            WaitDialog waitDialog = null;
            if (showMessages)
            {
                waitDialog = new WaitDialog("Export", "Die ausgewählten Daten werden exportiert...", false);
            }

            // School classes are taken from the exported students, so only classes that have at
            // least one exported student are written; Distinct relies on SchoolClass equality.
            List<SchoolClass> schoolClasses = students.Select(s => s.SchoolClass).Distinct().ToList();

            if (showMessages)
            {
                // One progress step per exported object; copying files and templates into the
                // archive adds no steps, so the bar can be full while the archive is still being
                // written.
                waitDialog.MaxValue = schoolClasses.Count + students.Count + subjects.Count + ratings.Count + textModules.Count;
            }

            #region SchoolClasses

            // The table name comes from the BusinessObjectAttribute of the list's element type,
            // for example SchoolClass for a List<SchoolClass>.
            string tableName = GetTableName(schoolClasses);
            string businessObjectTypeName = typeof(SchoolClass).Name;
            XElement tableElement = new XElement("Table", 
                new XAttribute("name", tableName), 
                new XAttribute("type", businessObjectTypeName));

            XElement rowsElement = new XElement("Rows");
            foreach (SchoolClass schoolClass in schoolClasses)
            {
                // The optional filter decides, per type and property name, which columns are
                // written.
                XElement rowElement = GenerateRowXml(schoolClass, propertyFilter);

                rowsElement.Add(rowElement);

                if (showMessages)
                {
                    waitDialog.Value++;
                }
            }
            tableElement.Add(rowsElement);

            // Empty tables are left out entirely; Import then simply finds no table of that type
            // and yields an empty list.
            if (schoolClasses.Count > 0)
            {
                tablesElement.Add(tableElement);
            }

            #endregion

            #region Students

            string studentsTableName = GetTableName(students);
            string studentsBusinessObjectTypeName = typeof(Student).Name;
            XElement studentsTableElement = new XElement("Table", 
                new XAttribute("name", studentsTableName), 
                new XAttribute("type", studentsBusinessObjectTypeName));

            XElement studentsRowsElement = new XElement("Rows");
            // Attachments, documentations and records share one list; the archive folder for each
            // is chosen later from the file extension, while reports keep a separate list because
            // they all go to one folder.
            List<string> attachmentPaths = new List<string>();
            List<string> reportsPaths = new List<string>();
            foreach (Student student in students)
            {
                XElement rowElement = GenerateRowXml(student, propertyFilter);
                studentsRowsElement.Add(rowElement);

                // -- Export Attachments --
                string attachmentPath = AttachmentViewModel.GetAttachmentsPath(student);

                // Only files that exist are collected, so students without an attachment file add
                // nothing.
                if (DiskProxy.FileExists(attachmentPath))
                {
                    attachmentPaths.Add(attachmentPath);
                }

                // -- Export Documentsations --

                if (exportDocumentation)
                {
                    // Documentation and record files are collected only when the matching flag is
                    // set.
                    string documentationPath = DocumentationViewModel.GetDocumentationPath(student);

                    if (DiskProxy.FileExists(documentationPath))
                    {
                        attachmentPaths.Add(documentationPath);
                    }
                }

                // -- Export Records --

                if (exportRecords)
                {
                    string recordsPath = RecordViewModel.GetRecordsPath(student);

                    if (DiskProxy.FileExists(recordsPath))
                    {
                        attachmentPaths.Add(recordsPath);
                    }
                }

                if (exportReport)
                {
                    // Reports are matched when the file path contains the student Id in "N" form
                    // (32 hex digits without hyphens); Directory.GetFiles lists only the top level
                    // of the reports folder.
                    List<string> reports = Directory.GetFiles(Folder.DynamicCheckedReports).Where(f => f.Contains(student.Id.ToString("N"))).ToList();
                    reportsPaths.AddRange(reports);
                }

                if (showMessages)
                {
                    waitDialog.Value++;
                }
            }

            studentsTableElement.Add(studentsRowsElement);

            // The students table is added only when there is at least one student.
            if (students.Count > 0)
            {
                tablesElement.Add(studentsTableElement);
            }

            #endregion

            #region Subjects

            // Subjects are not validated like the other lists, so they are expected to be
            // non-null.
            string subjectsTableName = GetTableName(subjects);
            string subjectBusinessObjectTypeName = typeof(Subject).Name;
            XElement subjectsTableElement = new XElement("Table", 
                new XAttribute("name", subjectsTableName), 
                new XAttribute("type", subjectBusinessObjectTypeName));

            XElement subjectsRowsElement = new XElement("Rows");
            foreach (Subject subject in subjects)
            {
                XElement rowElement = GenerateRowXml(subject, propertyFilter);

                subjectsRowsElement.Add(rowElement);

                if (showMessages)
                {
                    waitDialog.Value++;
                }
            }

            subjectsTableElement.Add(subjectsRowsElement);

            if (subjects.Count > 0)
            {
                tablesElement.Add(subjectsTableElement);
            }

            #endregion

            #region Ratings

            string ratingsTableName = GetTableName(ratings);
            string ratingBusinessObjectTypeName = typeof(Rating).Name;
            XElement ratingsTableElement = new XElement("Table", 
                new XAttribute("name", ratingsTableName), 
                new XAttribute("type", ratingBusinessObjectTypeName));

            XElement ratingsRowsElement = new XElement("Rows");
            foreach (Rating rating in ratings)
            {
                XElement rowElement = GenerateRowXml(rating, propertyFilter);

                ratingsRowsElement.Add(rowElement);

                if (showMessages)
                {
                    waitDialog.Value++;
                }
            }

            ratingsTableElement.Add(ratingsRowsElement);

            if (ratings.Count > 0)
            {
                tablesElement.Add(ratingsTableElement);
            }

            #endregion

            #region TextModules

            string textModulesTableName = GetTableName(textModules);
            string textModulesBusinessObjectTypeName = typeof(TextModule).Name;
            XElement textModulesTableElement = new XElement("Table", 
                new XAttribute("name", textModulesTableName), 
                new XAttribute("type", textModulesBusinessObjectTypeName));

            XElement textModulesRowsElement = new XElement("Rows");
            foreach (TextModule textModule in textModules)
            {
                // Text modules are written without the property filter, so every persistent
                // property with a value ends up in the file.
                XElement rowElement = GenerateRowXml(textModule);

                textModulesRowsElement.Add(rowElement);

                if (showMessages)
                {
                    waitDialog.Value++;
                }
            }

            textModulesTableElement.Add(textModulesRowsElement);

            if (textModules.Count > 0)
            {
                tablesElement.Add(textModulesTableElement);
            }
            #endregion

            // All tables sit under one Tables root, the element Import looks for first.
            doc.Add(tablesElement);

            // CreateNew on the caller's stream; the using block disposes the archive after all
            // entries are written.
            using (ZipArchive archive = ZipArchive.OpenOnStream(zipStream, FileMode.CreateNew, FileAccess.ReadWrite, false))
            {
                XElement exportElement = new XElement("Settings");
                // Version 2 marks the database entry as compressed before encryption; Import
                // treats 1, or a missing Version element, as uncompressed.
                exportElement.Add(new XElement("Version", "2"));
                if (!string.IsNullOrWhiteSpace(exportNote))
                {
                    // The note is stored as Base64 of its UTF-8 bytes so that any text survives
                    // inside the token XML; blank or whitespace-only notes are left out, and
                    // Import then returns null for the note.
                    exportElement.Add(new XElement("Note", Convert.ToBase64String(Encoding.UTF8.GetBytes(exportNote))));
                }
                // Import reads this Settings element back through GetToken as the archive info
                // element.
                archive.AddToken("Export", exportElement);

                ZipFileInfo zipFileInfo = archive.AddFile(DatabaseFileName, CompressionMethod.Deflated, DeflateOption.Normal);
                using (Stream zipStreams = zipFileInfo.GetStream(FileMode.Create, FileAccess.Write))
                {
                    string data = doc.ToString();
                    // Pipeline: XML text to UTF-8 bytes, then compress, then AES-encrypt with the
                    // default password. Import undoes the steps in reverse order and maps a
                    // decryption failure to an invalid file format.
                    byte[] compressedData = Cipher.EncryptData<System.Security.Cryptography.AesManaged>(Transmitter.CompressByteArray(Encoding.UTF8.GetBytes(data)), EditorViewModel.GetDefaultPassword());
                    zipStreams.Write(compressedData, 0, compressedData.Length);
                }

                foreach (string attachmentPath in attachmentPaths)
                {
                    // Windows shell files that may sit beside the real files are skipped.
                    if (Path.GetFileName(attachmentPath) == "Thumbs.db"
                        || Path.GetFileName(attachmentPath) == "Desktop.ini")
                    {
                        continue;
                    }

                    String entryName;
                    // The extension, compared in lower case, picks the archive folder, e.g.
                    // "Note.TTGDOC" goes to "Documentations\\Note.TTGDOC". Any other extension
                    // throws NotSupportedException and aborts the export while the archive is
                    // still open.
                    if (attachmentPath.ToLower().EndsWith(".ttgdoc"))
                    {
                        // Entry names use a backslash separator, and Import's template filter
                        // matches the same "Templates\\" prefix.
                        entryName = "Documentations\\" + Path.GetFileName(attachmentPath);
                    }
                    else if (attachmentPath.ToLower().EndsWith(".ttgrec"))
                    {
                        entryName = "Records\\" + Path.GetFileName(attachmentPath);
                    }
                    else if (attachmentPath.ToLower().EndsWith(".ttga")
                        || attachmentPath.ToLower().EndsWith(".ttgav2"))
                    {
                        entryName = "Attachments\\" + Path.GetFileName(attachmentPath);
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }

                    ZipFileInfo attachmentZipFileInfo = archive.AddFile(entryName, CompressionMethod.Deflated, DeflateOption.Normal);
                    using (Stream zipStreams = attachmentZipFileInfo.GetStream(FileMode.Create, FileAccess.Write))
                    {
                        // Attachment files are copied byte for byte; unlike the database entry,
                        // they are not encrypted here.
                        byte[] data = File.ReadAllBytes(attachmentPath);
                        zipStreams.Write(data, 0, data.Length);
                    }
                }

                foreach (string reportPath in reportsPaths)
                {
                    if (Path.GetFileName(reportPath) == "Thumbs.db"
                        || Path.GetFileName(reportPath) == "Desktop.ini")
                    {
                        continue;
                    }

                    // All reports go flat into one CheckedReports folder under their own file
                    // names.
                    String entryName = "CheckedReports\\" + Path.GetFileName(reportPath);

                    ZipFileInfo attachmentZipFileInfo = archive.AddFile(entryName, CompressionMethod.Deflated, DeflateOption.Normal);
                    using (Stream zipStreams = attachmentZipFileInfo.GetStream(FileMode.Create, FileAccess.Write))
                    {
                        byte[] data = File.ReadAllBytes(reportPath);
                        zipStreams.Write(data, 0, data.Length);
                    }
                }

                // Templates are written from the caller's list, independently of the exported
                // students.
                foreach (TemplateInfo template in templates)
                {
                    if (Path.GetFileName(template.Path) == "Thumbs.db"
                        || Path.GetFileName(template.Path) == "Desktop.ini")
                    {
                        continue;
                    }

                    // The local templates folder prefix is replaced by "Templates", so a file at
                    // that folder plus "\\A\\b.docx" becomes "Templates\\A\\b.docx"; Import
                    // applies the reverse replacement.
                    String entryName = template.Path.Replace(Folder.DynamicTemplates, "Templates");

                    ZipFileInfo attachmentZipFileInfo = archive.AddFile(entryName, CompressionMethod.Deflated, DeflateOption.Normal);
                    using (Stream zipStreams = attachmentZipFileInfo.GetStream(FileMode.Create, FileAccess.Write))
                    {
                        byte[] data = File.ReadAllBytes(template.Path);
                        zipStreams.Write(data, 0, data.Length);
                    }

                    // A note becomes a sibling .txt entry with the same name, e.g.
                    // "Templates\\A\\b.txt"; Import skips .txt entries when listing templates and
                    // finds the note through the same extension change.
                    if (template.Note != null)
                    {
                        ZipFileInfo noteZipFileInfo = archive.AddFile(Path.ChangeExtension(entryName, ".txt"), CompressionMethod.Deflated, DeflateOption.Normal);
                        using (Stream zipStreams = noteZipFileInfo.GetStream(FileMode.Create, FileAccess.Write))
                        {
                            byte[] data = Encoding.UTF8.GetBytes(template.Note);
                            zipStreams.Write(data, 0, data.Length);
                        }
                    }
                }
            }

            // The dialog is closed only after the archive has been disposed and therefore fully
            // written.
            if (waitDialog != null)
            {
                waitDialog.Dispose();
            }
        }

        /// <summary>
        /// Returns false, after a queued message unless hideUi is set, when the archive is too old,
        /// too new or is a backup. Malformed content throws InvalidFileFormatException. The out
        /// values are set first, so a false result still hands back empty lists and a null note.
        /// Templates are returned as TemplateInfo objects with their bytes and target path; no file
        /// is written here.
        /// </summary>
        public static bool Import(string path, out IList<Student> students, out IList<Subject> subjects, out IList<Rating> ratings, out IList<TextModule> textModules, out IList<TemplateInfo> templates, out string exportNote, bool hideUi = false)
        {
            students = new List<Student>();
            subjects = new List<Subject>();
            ratings = new List<Rating>();
            textModules = new List<TextModule>();
            templates = new List<TemplateInfo>();
            exportNote = null;

            List<SchoolClass> schoolClasses = new List<SchoolClass>();

            XDocument doc;

            // The file is opened read-only and shared for reading, and it stays open until the
            // templates have been read.
            using (ZipArchive archive = ZipArchive.OpenOnFile(path, FileMode.Open, FileAccess.Read, FileShare.Read, false))
            {
                // A missing marker entry means the file is not an archive of this kind at all,
                // which is an error rather than a false result.
                Boolean formatCorrect = archive.FileExists("JalbebexArchive.xml");

                if (!formatCorrect)
                {
                    throw new InvalidFileFormatException(path);
                }

                String jalbebexArchiveRoot;
                String jalbebexArchiveVersion;
                String jalbebexArchiveMode;
                XElement jalbebexArchiveInfo;
                archive.GetToken(out jalbebexArchiveRoot, out jalbebexArchiveVersion, out jalbebexArchiveMode, out jalbebexArchiveInfo);
                // Version.Parse throws on a malformed version string; only Major and Minor are
                // used below.
                Version requestedArchiveVersion = Version.Parse(jalbebexArchiveVersion);
                // Archives with a major version below 2 are refused.
                if (requestedArchiveVersion.Major < 2)
                {
                    if (!hideUi)
                    {
                        // A path ending in the sync temp file picks the sync wording; the same
                        // test later suppresses the wait dialog.
                        if (path.EndsWith("Temp\\Sync.ttgexp"))
                        {
                            ShowInfoLater("Die Synchronisation ist fehlgeschlagen",
                                "TLH to Go v2.0.0 kann nicht mit v1.1.3 oder älter synchronisiert werden. Bitte aktualisieren Sie das mobile TLH to Go und versuchen Sie es anschließend erneut.");
                        }
                        else
                        {
                            ShowInfoLater("Die Datei kann nicht eingelesen werden",
                                "Die ausgewählte Datei stammt aus TLH to Go v1.1.3 oder älter. Bitte aktualisieren Sie das TLH to Go mit dem diese Datei erstellt wurde und versuchen Sie es anschließend erneut.");
                        }
                    }
                    // Nothing has been added to the out lists yet, so the caller gets empty lists.
                    return false;
                }
                Version productVersion = EntryAssembly.CurrentVersion;
                // Only major.minor are compared: archive 2.3.x against product 2.2.y is refused,
                // while 2.2.9 against 2.2.0 is accepted because build and revision are dropped.
                Version requestedMajorMinorProductVersion = new Version(requestedArchiveVersion.Major, requestedArchiveVersion.Minor);
                Version majorMinorProductVersion = new Version(productVersion.Major, productVersion.Minor);
                if (requestedMajorMinorProductVersion > majorMinorProductVersion)
                {
                    if (!hideUi)
                    {
                        if (path.EndsWith("Temp\\Sync.ttgexp"))
                        {
                            ShowInfoLater("Die Synchronisation ist fehlgeschlagen",
                                "Das mobile TLH to Go hat eine höhere Programmversion als das stationäre. Bitte bringen Sie die stationäre Installation auf den neusten Stand und versuchen Sie es anschließend erneut.");
                        }
                        else
                        {
                            ShowInfoLater("Die Datei kann nicht eingelesen werden",
                                "Die ausgewählte Datei stammt aus einer höheren Programmversion. Bitte bringen Sie TLH to Go auf den neusten Stand und versuchen Sie es anschließend erneut.");
                        }
                    }
                    return false;
                }

                // Version of the database encoding, separate from the archive version checked
                // above; it defaults to "1" when the info element or its Version child is missing.
                string exportVersion = "1";
                if (jalbebexArchiveInfo?.Element("Version") != null)
                {
                    exportVersion = jalbebexArchiveInfo.Element("Version").Value;
                }

                if (jalbebexArchiveInfo?.Element("Note") != null)
                {
                    // Reverses the Base64 encoding that Export applied to the note; invalid Base64
                    // throws FormatException.
                    exportNote = Encoding.UTF8.GetString(Convert.FromBase64String(jalbebexArchiveInfo.Element("Note").Value));
                }

                // An archive with the marker but without the database entry is a backup, which is
                // read through another menu.
                formatCorrect = archive.FileExists(DatabaseFileName);

                if (!formatCorrect)
                {
                    if (!hideUi)
                    {
                        ShowInfoLater("Die Datei kann nicht eingelesen werden",
                            "Bei der ausgewählten Datei handelt es sich vermutlich um eine Datensicherung und nicht um eine Datenweitergabe. " +
                            "Bitte lesen Sie Datensicherungen über das Menü Hilfe -> Datensicherung ein.");
                    }
                    return false;
                }

                ZipFileInfo zipFileInfo = archive.GetFile(DatabaseFileName);
                using (Stream zipStream = zipFileInfo.GetStream(FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader sr = new BinaryReader(zipStream))
                    {
                        using (MemoryStream inputStream = new MemoryStream())
                        {
                            // Copies the whole entry into memory in 1 KB blocks until Read returns
                            // 0, because decryption takes one complete byte array.
                            byte[] buffer = new byte[0x400];
                            int num = sr.Read(buffer, 0, buffer.Length);
                            while (num > 0)
                            {
                                inputStream.Write(buffer, 0, num);
                                num = sr.Read(buffer, 0, buffer.Length);
                            }
                            byte[] data;
                            try
                            {
                                // A CryptographicException, raised for damaged data or a different
                                // password, is rethrown as an invalid file format carrying the
                                // cause.
                                data = Cipher.DecryptData<System.Security.Cryptography.AesManaged>(inputStream.ToArray(), EditorViewModel.GetDefaultPassword());
                            }
                            catch (System.Security.Cryptography.CryptographicException e)
                            {
                                // Die Daten sind beschädigt oder mit einem anderen Kennwort verschlüsselt.
                                throw new InvalidFileFormatException(path, e);
                            }
                            byte[] uncompressedData = null;
                            // Version "1" data is used as decrypted and version "2" is
                            // decompressed first; any other value leaves the array null and is
                            // rejected, e.g. "3".
                            if (exportVersion == "1")
                            {
                                uncompressedData = data;
                            }
                            if (exportVersion == "2")
                            {
                                uncompressedData = Transmitter.DecompressByteArray(data);
                            }
                            if (uncompressedData == null)
                            {
                                throw new InvalidFileFormatException(path);
                            }
                            // Decoded as UTF-8 to match the encoding Export used.
                            String stringData = Encoding.UTF8.GetString(uncompressedData);
                            try
                            {
                                // XmlException from badly formed XML is mapped to
                                // InvalidFileFormatException.
                                doc = XDocument.Parse(stringData);
                            }
                            catch (XmlException e)
                            {
                                //XmlException are thrown when the XML-File is not well formed.
                                throw new InvalidFileFormatException(path, e);
                            }
                        }
                    }
                }

                // Template entries are those under "Templates\\" that are not .txt notes; each
                // yields a TemplateInfo whose path points back into the local templates folder.
                foreach (ZipFileInfo entry in archive.Files.Where(entry => entry.Name.StartsWith("Templates\\") && !entry.Name.EndsWith(".txt")))
                {
                    // Reverse of the export mapping, e.g. "Templates\\A\\b.docx" becomes the
                    // templates folder plus "\\A\\b.docx"; Replace changes every occurrence of the
                    // prefix.
                    String entryName = entry.Name.Replace("Templates\\", Folder.DynamicTemplates + "\\");

                    using (Stream zipStreams = entry.GetStream(FileMode.Open, FileAccess.Read))
                    {
                        // The note entry shares the template's entry name with a .txt extension,
                        // as Export wrote it.
                        String notePath = Path.ChangeExtension(entry.Name, ".txt");
                        // Stays null when no note entry exists, and is passed on that way.
                        byte[] note = null;
                        if (archive.FileExists(notePath))
                        {
                            ZipFileInfo noteZipFileInfo = archive.GetFile(notePath);
                            using (Stream noteZipStream = noteZipFileInfo.GetStream(FileMode.Open, FileAccess.Read))
                            {
                                using (BinaryReader noteBr = new BinaryReader(noteZipStream))
                                {
                                    using (MemoryStream inputStream = new MemoryStream())
                                    {
                                        byte[] buffer = new byte[0x400];
                                        int num = noteBr.Read(buffer, 0, buffer.Length);
                                        while (num > 0)
                                        {
                                            inputStream.Write(buffer, 0, num);
                                            num = noteBr.Read(buffer, 0, buffer.Length);
                                        }
                                        // The note is kept as the raw UTF-8 bytes Export wrote,
                                        // not decoded to a string here.
                                        note = inputStream.ToArray();
                                    }
                                }
                            }
                        }

                        using (BinaryReader br = new BinaryReader(zipStreams))
                        {
                            using (MemoryStream inputStream = new MemoryStream())
                            {
                                byte[] buffer = new byte[0x400];
                                int num = br.Read(buffer, 0, buffer.Length);
                                while (num > 0)
                                {
                                    inputStream.Write(buffer, 0, num);
                                    num = br.Read(buffer, 0, buffer.Length);
                                }
                                byte[] input = inputStream.ToArray();

                                // The template bytes are read in the same 1 KB loop and handed
                                // over together with the target path and the optional note.
                                templates.Add(new TemplateInfo(entryName, input, note));
                            }
                        }
                    }
                }
            }

            // Parsing is finished and the archive is closed; the rest works only on the in-memory
            // document.
            XElement tablesElement = doc.Element("Tables");

            if (tablesElement == null)
            {
                throw new InvalidFileFormatException(path);
            }

            IEnumerable<XElement> tableElements = tablesElement.Elements("Table");

            WaitDialog waitDialog = null;
            // No wait dialog for sync imports or when hideUi is set; its value is never advanced
            // here, so it only signals that work is running.
            if (!path.EndsWith("Temp\\Sync.ttgexp") && !hideUi)
            {
                waitDialog = new WaitDialog("Import", "Die Importdatei wird eingelesen...");
            }

            // Tables are handled in document order, so references can only resolve to objects from
            // tables that come earlier. Tables without a type attribute are skipped, and unknown
            // type names produce no objects.
            foreach (XElement tableElement in tableElements)
            {
                XAttribute typeAttribute = tableElement.Attribute("type");

                if (typeAttribute != null)
                {
                    XElement rowsElement = tableElement.Element("Rows");

                    if (rowsElement == null)
                    {
                        // A typed table must have a Rows element; an empty Rows element is
                        // allowed.
                        throw new InvalidFileFormatException(path);
                    }

                    IEnumerable<XElement> rowElements = rowsElement.Elements("Row");

                    foreach (XElement rowElement in rowElements)
                    {
                        // The checks are independent ifs, but a type attribute matches at most one
                        // of them.
                        if (typeAttribute.Value == "SchoolClass")
                        {
                            SchoolClass schoolClass = (SchoolClass)GenerateBusinessObject(rowElement, typeof(SchoolClass));
                            schoolClasses.Add(schoolClass);
                        }

                        if (typeAttribute.Value == "Student")
                        {
                            Student student = (Student)GenerateBusinessObject(rowElement, typeof(Student));
                            XElement schoolClassElement = rowElement.Elements("Column").FirstOrDefault(e =>
                            {
                                XAttribute nameAttribute = e.Attribute("name");
                                return nameAttribute != null &&
                                       nameAttribute.Value == "SchoolClass";
                            });
                            // Every student row must carry a SchoolClass column, and new Guid
                            // throws FormatException on malformed text.
                            Release.Require(schoolClassElement != null);
                            Guid schoolClassId = new Guid(schoolClassElement.Value);
                            // If no earlier SchoolClass row has this Id, the student's class is
                            // set to null.
                            SchoolClass schoolClass = schoolClasses.FirstOrDefault(c => c.Id == schoolClassId);
                            student.SchoolClass = schoolClass;
                            students.Add(student);
                        }

                        if (typeAttribute.Value == "Subject")
                        {
                            Subject subject = (Subject)GenerateBusinessObject(rowElement, typeof(Subject));
                            subjects.Add(subject);
                        }

                        if (typeAttribute.Value == "Rating")
                        {
                            Rating rating = (Rating)GenerateBusinessObject(rowElement, typeof(Rating));
                            // Ratings need both Student and Subject columns; each id is resolved
                            // against the students and subjects already read, and an unknown id
                            // yields null.
                            XElement studentElement = rowElement.Elements("Column").FirstOrDefault(e =>
                            {
                                XAttribute nameAttribute = e.Attribute("name");
                                return nameAttribute != null &&
                                       nameAttribute.Value == "Student";
                            });
                            Release.Require(studentElement != null);
                            Guid studentId = new Guid(studentElement.Value);
                            Student student = students.FirstOrDefault(s => s.Id == studentId);
                            rating.Student = student;
                            XElement subjectElement = rowElement.Elements("Column").FirstOrDefault(e =>
                            {
                                XAttribute nameAttribute = e.Attribute("name");
                                return nameAttribute != null &&
                                       nameAttribute.Value == "Subject";
                            });
                            Release.Require(subjectElement != null);
                            Guid subjectId = new Guid(subjectElement.Value);
                            Subject subject = subjects.FirstOrDefault(s => s.Id == subjectId);
                            rating.Subject = subject;
                            ratings.Add(rating);
                        }

                        if (typeAttribute.Value == "TextModule")
                        {
                            TextModule textModule = (TextModule)GenerateBusinessObject(rowElement, typeof(TextModule));
                            textModules.Add(textModule);
                        }
                    }
                }
            }

            if (waitDialog != null)
            {
                waitDialog.Dispose();
            }

            return true;
        }

        /// <summary>
        /// School classes of the imported students are matched against the repository. Matches get
        /// the imported values and new ones are saved as they are. Within the matched classes,
        /// existing students missing from the import are deleted and matching ones are updated,
        /// with existing Id mapped to imported Id in changedIds. New students are saved and get
        /// ratings. Finally, imported ratings are copied onto equal existing ratings.
        /// </summary>
        public static void Merge(IList<Student> newStudents, IList<Rating> newRatings, ImportMode importMode, IDictionary<Guid, Guid> changedIds)
        {
            Release.Validate<ArgumentNullException>(newStudents != null);
            Release.Validate<ArgumentNullException>(newRatings != null);
            // importMode must be a defined ImportMode value.
            Release.Validate<InvalidEnumArgumentException>(Enum.IsDefined(typeof(ImportMode), importMode));

            // ReSharper disable PossibleMultipleEnumeration
            // query was already materialized
            
            IList<SchoolClass> existingSchoolClasses = SchoolClass.Repository.ToList();
            // Distinct relies on SchoolClass equality, so several imported students sharing a
            // class yield one entry.
            IList<SchoolClass> newSchoolClasses = newStudents.Select(n => n.SchoolClass).Distinct().ToList();

            // Intersect yields the imported instances that equal a stored class, and Except yields
            // the imported classes with no stored counterpart.
            IList<SchoolClass> schoolClassesIntersection = newSchoolClasses.Intersect(existingSchoolClasses).ToList();
            IList<SchoolClass> schoolClassesNewWithoutExisting = newSchoolClasses.Except(existingSchoolClasses).ToList();

            List<SchoolClass> schoolClassesNew = new List<SchoolClass>();
            foreach (SchoolClass schoolClass in schoolClassesIntersection)
            {
                SchoolClass schoolClassLinq = schoolClass;
                // First never fails here because each element of the intersection equals some
                // stored class.
                SchoolClass existingSchoolClass = existingSchoolClasses.First(e => e.Equals(schoolClassLinq));
                // The imported values are copied onto the stored instance, and the stored instance
                // is what gets saved and kept.
                schoolClass.CopyTo(existingSchoolClass, false, false);
                existingSchoolClass.Save();
                schoolClassesNew.Add(existingSchoolClass);
            }
            // From here the intersection holds the stored instances, which new students are
            // re-pointed to further below.
            schoolClassesIntersection = schoolClassesNew;
            
            foreach (SchoolClass schoolClass in schoolClassesNewWithoutExisting)
            {
                // Classes unknown to the repository are saved as imported, keeping their imported
                // Id.
                schoolClass.Save();
            }
            
            // Only students of classes present both in the repository and in the import are
            // compared; students of other stored classes are left alone.
            IList<Student> existingStudents = Student.Repository.Where(n => schoolClassesIntersection.Contains(n.SchoolClass)).ToList();

            IList<Student> studentsIntersection = newStudents.Intersect(existingStudents).ToList();
            // A stored student of a matched class who is absent from the import is deleted, so the
            // import replaces the class roster.
            List<Student> studentsToDelete = existingStudents.Except(newStudents).ToList();

            IList<Student> studentsNewWithoutExisting = newStudents.Except(existingStudents).ToList();

            foreach (Student student in studentsToDelete)
            {
                student.Delete();
            }
            
            foreach (Student student in studentsIntersection)
            {
                Student copyStudent = student;
                Student existingStudent = existingStudents.First(e => e.Equals(copyStudent));
                student.CopyTo(existingStudent, false, false);
                // Maps the stored student's Id to the imported student's Id; Dictionary.Add throws
                // ArgumentException if the same key is added twice.
                changedIds.Add(existingStudent.Id, student.Id);
                existingStudent.Save();
                // The stored student is saved with the copied values before its files and ratings
                // are removed.
                existingStudent.DeleteFiles();
                existingStudent.ClearRatings();
            }
            
            foreach (Student student in studentsNewWithoutExisting)
            {
                Student copyStudent = student;
                // A new student whose class equals a stored class is attached to the stored
                // instance; otherwise it keeps the imported class saved above.
                SchoolClass existingSchoolClass = schoolClassesIntersection.FirstOrDefault(e => e.Equals(copyStudent.SchoolClass));
                if (existingSchoolClass != null)
                {
                    student.SchoolClass = existingSchoolClass;
                }
                student.Save();
            }

            // Ratings are created in a second pass, after every new student has been saved.
            foreach (Student student in studentsNewWithoutExisting)
            {
                student.CreateRatings(false);
                foreach (Rating rating in  student.Ratings)
                {
                    rating.Save();
                }
            }
            
            // Loaded after the ratings above were created, so the new students' ratings are
            // included alongside those of the matched students.
            IList<Rating> existingRatings = Rating.Repository.Where(n => studentsIntersection.Contains(n.Student) || studentsNewWithoutExisting.Contains(n.Student)).ToList();

            Dictionary<SchoolClass, IList<Rating>> allSchoolClassExistingRatings = new Dictionary<SchoolClass, IList<Rating>>();

            // Union removes duplicates by equality, since each element of the intersection equals
            // one of the imported classes; lookups by class below rely on the same equality.
            foreach (SchoolClass schoolClass in newSchoolClasses.Union(schoolClassesIntersection).ToList())
            {
                SchoolClass schoolClassLinq = schoolClass;
                // Each class maps to the stored ratings whose student belongs to that class.
                allSchoolClassExistingRatings.Add(schoolClass, existingRatings.Where(r => r.Student.SchoolClass.Equals(schoolClassLinq)).ToList());
            }

            foreach (Rating newRating in newRatings)
            {
                Rating newRatingLinq = newRating;
                // The indexer throws KeyNotFoundException if a rating's student belongs to a class
                // that is not among these keys.
                Rating existingRating = allSchoolClassExistingRatings[newRating.Student.SchoolClass].FirstOrDefault(e => e.Equals(newRatingLinq));
                
                // Imported ratings with no equal stored rating are neither saved nor added.
                if (existingRating != null)
                {
                    newRating.CopyTo(existingRating, false, false);
                    existingRating.Save();
                }
            }
            // ReSharper restore PossibleMultipleEnumeration
        }

        #endregion // Methods

        #region Helpers

        private static string GetTableName(IEnumerable<BusinessObject> businessObjects)
        {
            // The element type is taken from the runtime generic argument of the collection, e.g.
            // Student for a List<Student>, and its BusinessObjectAttribute supplies the name. A
            // collection without a generic argument, or a type without the attribute, ends in a
            // null dereference.
            return ((BusinessObjectAttribute)businessObjects.GetType().GetGenericArguments().FirstOrDefault().GetCustomAttributes(typeof(BusinessObjectAttribute), true).FirstOrDefault()).Name;
        }

        /// <summary>
        /// Creates the object through a constructor that may be non-public, sets the row Id and
        /// calls CorrectNullValues before any columns are applied. Columns are then matched to
        /// properties by name; unknown names are ignored. Reference properties are left for the
        /// caller to resolve by Guid.
        /// </summary>
        private static BusinessObject GenerateBusinessObject(XElement rowElement, Type businessObjectType)
        {
            XAttribute rowIdAttribute = rowElement.Attribute("id");
            Release.Require(rowIdAttribute != null);
            Guid rowId = new Guid(rowIdAttribute.Value);
            BusinessObject businessObject = (BusinessObject)Activator.CreateInstance(businessObjectType, true);
            businessObject.Id = rowId;
            businessObject.CorrectNullValues();

            foreach (XElement columnElement in rowElement.Elements("Column"))
            {
                XAttribute nameAttribute = columnElement.Attribute("name");

                if (nameAttribute != null)
                {
                    PropertyInfo propertyInfo = businessObjectType.GetProperty(nameAttribute.Value);
                    if (propertyInfo != null)
                    {
                        Type propertyType = propertyInfo.PropertyType;
                        // Skips properties whose type derives directly from BusinessObject, the
                        // same test GenerateRowXml uses to write them as Ids.
                        if (propertyType.BaseType != typeof(BusinessObject))
                        {
                            // Nullable<T> is unwrapped so the text converts to T, e.g. int?
                            // becomes int.
                            if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                            {
                                propertyType = propertyType.GetGenericArguments()[0];
                            }

                            // Reverses the Xml.Escape applied when the column was written.
                            String columnString = Xml.Unescape(columnElement.Value);
                            Object value;
                            if (propertyType == typeof(byte[]))
                            {
                                // byte[] columns hold Base64 text, and empty text gives an empty
                                // array.
                                value = Convert.FromBase64String(columnString ?? string.Empty);
                            }
                            else
                            {
                                try
                                {
                                    // Convert.ChangeType uses the current culture, as does the
                                    // ToString call on export. A value that fails to convert skips
                                    // the column, leaving the value set by CorrectNullValues or
                                    // the constructor.
                                    value = Convert.ChangeType(columnString, propertyType);
                                }
                                catch (InvalidCastException)
                                {
                                    continue;
                                }
                                catch (FormatException)
                                {
                                    continue;
                                }
                                catch (OverflowException)
                                {
                                    continue;
                                }
                            }
                            
                            // Properties without a setter would throw here.
                            propertyInfo.SetValue(businessObject, value, null);
                        }
                    }
                }
            }

            return businessObject;
        }

        /// <summary>
        /// Writes every property marked PersistentAttribute except Id, which goes into the row's id
        /// attribute. Null values are omitted, so Import leaves them at their defaults. Reference
        /// properties are written as the referenced Id, and byte arrays as Base64. Column elements
        /// are direct children of Row, followed by an empty Columns element; Import reads the Row's
        /// Column children.
        /// </summary>
        private static XElement GenerateRowXml(BusinessObject businessObject, Func<Type, string, bool> propertyFilter = null)
        {
            XElement rowElement = new XElement("Row", new XAttribute("id", businessObject.Id));
            XElement columnsElement = new XElement("Columns");
            Type businessObjectType = businessObject.GetType();
            PropertyInfo[] propertyInfos = businessObjectType.GetProperties();
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                PersistentAttribute attribute = (PersistentAttribute)propertyInfo.GetCustomAttributes(typeof(PersistentAttribute), true).FirstOrDefault();
                if (attribute != null && propertyInfo.Name != "Id")
                {
                    Object value = propertyInfo.GetValue(businessObject, null);
                    if (value != null)
                    {
                        // Only direct subclasses of BusinessObject are written as Ids; deeper
                        // subclasses would be written with their ToString text.
                        if (propertyInfo.PropertyType.BaseType == typeof(BusinessObject))
                        {
                            value = ((BusinessObject)value).Id;
                        }
                        if (propertyInfo.PropertyType == typeof(byte[]))
                        {
                            value = Convert.ToBase64String((byte[])value);
                        }
                        // The filter sees the declaring business object type and the property
                        // name; returning false drops the column.
                        if (propertyFilter == null || propertyFilter.Invoke(businessObjectType, propertyInfo.Name))
                        {
                            // ToString uses the current culture, e.g. a decimal may come out as
                            // "1,5" on one system and "1.5" on another.
                            string text = value.ToString();

                            text = RemoveInvalidChars(text);
                            text = Xml.Escape(text);

                            XElement columnElement = new XElement("Column", new XAttribute("name", propertyInfo.Name), text);
                            rowElement.Add(columnElement);
                        }
                    }
                }
            }
            rowElement.Add(columnsElement);
            return rowElement;
        }

        /// <summary>
        /// Zeigt den Hinweis, sobald das Hauptfenster frei ist.
        /// </summary>
        private static void ShowInfoLater(string title, string text)
        {
            // BeginInvoke queues the dialog on the main window's UI thread and returns at once, so
            // Import returns false before the message appears.
            MainWindow.Instance.Dispatcher.BeginInvoke(new Action(() => Dialog.ShowInfo(title, text)));
        }

        private static string RemoveInvalidChars(string text)
        {
            // Remove control characters except tab, line feed and carriage return.
            StringBuilder validText = new StringBuilder();
            foreach (char ch in text)
            {
                if ((ch >= ' ' || ch == '\t' || ch == '\n' || ch == '\r') && ch != 127)
                {
                    validText.Append(ch);
                }
            }
            return validText.ToString();
        }

        #endregion // Helpers
    }
}
