/*
 * Imports school classes and students from an export file that is either plain XML or a ZIP
 * archive holding an XML entry. Initialize lets the user pick the file, remembers its folder in a
 * setting and stores the path that LoadStudents reads. LoadStudents extracts the XML text,
 * prompting for a password for as long as the entry rejects the current one, parses it, and walks
 * each schueler element in the root's namespace. For each one it resolves or creates the class
 * from the last year record and fills a Student from the person, main-residence address and up to
 * two guardians with custody. Both methods return 0 on success, -1 on cancel, and LoadStudents -2
 * for an unreadable file.
 */
using DevExpress.Compression;
using DevExpress.Xpf.Utils;
using Microsoft.Win32;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Jalbebex.Ttg.Data.Transfers
{
    public class SibankXmlTransfer : ForeignTransfer
    {
        /// <summary>
        /// Set by a successful Initialize; LoadStudents reads the file at this path.
        /// </summary>
        private string path;

        protected override int Initialize()
        {
            // The dialog opens in the remembered folder if it still exists, otherwise in this
            // fixed folder if it exists, otherwise in MyComputer.
            var initialDir = System.IO.Directory.Exists("C:\\Sibwin") ? "C:\\Sibwin" : MyComputer;

            var lastLocation = (string)Setting.Get("SibankXmlTransfer.LastFolder");

            var fileDialog = new OpenFileDialog
            {
                Filter = @"Sibank-Exportdatei (*.zip; *.xml)|*.zip;*.xml",
                FilterIndex = 1,
                InitialDirectory = ((!string.IsNullOrWhiteSpace(lastLocation)) && System.IO.Directory.Exists(lastLocation) ? lastLocation : initialDir),
                CheckPathExists = true,
                CheckFileExists = true,
            };

            // GetValueOrDefault turns a null dialog result into a cancel.
            if (fileDialog.ShowDialog().GetValueOrDefault())
            {
                path = fileDialog.FileName;
                // Only the folder is stored, so the next dialog opens there without preselecting
                // the file.
                Setting.Set("SibankXmlTransfer.LastFolder", System.IO.Path.GetDirectoryName(path));
                return 0;
            }

            return -1;
        }

        protected override int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount)
        {
            schoolClasses = new List<SchoolClass>();
            students = new List<Student>();
            badStudentCount = 0;

            #region Load XML

            var xmlStr = string.Empty;

            // The extension is lower-cased, so ".ZIP" is also unpacked; any other extension is
            // read as plain text.
            if (System.IO.Path.GetExtension(path)?.ToLower() == ".zip")
            {
                using (var stream = System.IO.File.OpenRead(path))
                {
                    try
                    {
                        using (var archive = ZipArchive.Read(stream, Encoding.UTF8))
                        {
                            // Takes the first entry whose name ends in ".xml" in any case; with
                            // none, xmlStr stays empty, Parse throws XmlException and the load
                            // returns -2.
                            var entry = archive.FirstOrDefault(e => e.Name.ToLower().EndsWith(".xml"));

                            if (entry != default(ZipItem))
                            {
                                // Encrypted entries are first tried with a preset password before
                                // the user is asked.
                                if (entry.EncryptionType != EncryptionType.None)
                                {
                                    entry.Password = "admin";
                                }

                                // Repeats until the entry reads without a WrongPasswordException;
                                // each failure prompts again, and a non-zero PasswordBox result
                                // cancels with -1.
                                while (true)
                                {
                                    try
                                    {
                                        using (var reader = entry.Open())
                                        {
                                            // The entry's bytes are decoded as UTF-8 whatever
                                            // encoding the XML declares.
                                            xmlStr = Encoding.UTF8.GetString(StreamHelper.CopyAllBytes(reader));
                                        }

                                        break;
                                    }
                                    catch (WrongPasswordException)
                                    {
                                        var password = string.Empty;

                                        if (Dialog.PasswordBox("Die ausgewählte Datei ist passwortgeschützt", "Bitte geben Sie das Passwort ein", ref password) != 0)
                                        {
                                            // Abgebrochen.
                                            return -1;
                                        }

                                        entry.Password = password;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex) when (ex is System.IO.InvalidDataException || ex is InvalidFormatException)
                    {
                        // Only corrupt-data and invalid-format errors are reported here; other
                        // exceptions from the archive propagate.
                        Dialog.ShowInfo("Die Datei kann nicht geöffnet werden", "Die ausgewählte Datei ist entweder beschädigt oder hat ein falsches Dateiformat.", "Ok", false);
                        return -2;
                    }
                }
            }
            else
            {
                xmlStr = System.IO.File.ReadAllText(path);
            }

            XDocument doc;
            try
            {
                doc = XDocument.Parse(xmlStr);
            }
            catch (XmlException)
            {
                Dialog.ShowInfo("Die Datei kann nicht eingelesen werden", "Die ausgewählte Datei ist entweder beschädigt oder hat ein falsches Dateiformat.", "Ok", false);
                return -2;
            }

            var root = doc.Root;
            if (root == null)
                return -2;

            // All element names are built from the root's namespace, so files with a default
            // namespace still match.
            var ns = root.Name.Namespace;

            #endregion Load XML

            foreach (var schuelerElement in root.Elements(ns + "schueler"))
            {
                var personElement = schuelerElement.Element(ns + "person");
                // The last jahrgangsdaten record is used, so with three records the third defines
                // the class.
                var jahrgangsdatenElement = schuelerElement.Element(ns + "jahrgangsdatenliste")?.Elements(ns + "jahrgangsdaten").LastOrDefault();
                // Entries without person or year data are skipped without being counted as bad.
                if (jahrgangsdatenElement == null || personElement == null)
                    continue;

                var className = jahrgangsdatenElement.Element(ns + "gruppenbezeichnung")?.Value;
                var classYear_str = jahrgangsdatenElement.Element(ns + "jahrgangsstufe")?.Value;
                int classYear;
                // The class needs a non-blank name and a numeric year; "5a" with "05" gives year
                // 5, while a missing or non-numeric year skips the entry.
                if((string.IsNullOrWhiteSpace(className))||(!int.TryParse(classYear_str, out classYear)))
                    continue;

                // Search created school class.
                var schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear)
                    ?? schoolClasses.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear);

                // Found neither in the repository nor among classes made earlier in this load, so
                // a new class is created and added below once a valid student uses it.
                if (schoolClass == null)
                {
                    schoolClass = SchoolClass.CreateNew(true);

                    schoolClass.ClassName = className;
                    schoolClass.ClassYear = classYear;
                }

                var student = Student.CreateNew(schoolClass, true);

                student.LastName = personElement.Element(ns + "nachname")?.Value;

                // The first name falls back from vornamen to vorname to rufname, each tried only
                // when the previous one is blank.
                student.FirstName = personElement.Element(ns + "vornamen")?.Value;
                if (string.IsNullOrWhiteSpace(student.FirstName))
                {
                    student.FirstName = personElement.Element(ns + "vorname")?.Value;
                    if (string.IsNullOrWhiteSpace(student.FirstName))
                    {
                        student.FirstName = personElement.Element(ns + "rufname")?.Value;
                    }
                }

                DateTime birthDate;
                // Parsed with the current culture; an unparsable or missing date leaves Birthday
                // untouched.
                if (DateTime.TryParse(personElement.Element(ns + "geburtsdatum")?.Value, out birthDate))
                {
                    student.Birthday = birthDate;
                }

                // The birthplace comes from the schueler element, not from the person element.
                student.Birthplace = schuelerElement.Element(ns + "geburtsort")?.Value ?? string.Empty;

                // Gender values other than the two known codes leave Gender unchanged.
                switch (personElement.Element(ns + "geschlecht")?.Value)
                {
                    case "gMaennlich":
                        student.Gender = "m";
                        break;

                    case "gWeiblich":
                        student.Gender = "w";
                        break;
                }

                student.ProperName = personElement.Element(ns + "rufname")?.Value ?? string.Empty;

                var adresssenElement = personElement.Element(ns + "adressen");
                // Picks the first address whose hauptwohnsitz parses as true; with none, street,
                // zip and place are not set.
                var prefAdresssenElement = adresssenElement?.Elements(ns + "adresse").FirstOrDefault(e =>
                {
                    bool mainResidence;
                    return (bool.TryParse(e.Element(ns + "hauptwohnsitz")?.Value, out mainResidence)) && mainResidence;
                });

                if (prefAdresssenElement != null)
                {
                    student.Street = prefAdresssenElement.Element(ns + "strasse")?.Value ?? string.Empty;

                    var placeElement = prefAdresssenElement.Element(ns + "ort");
                    if (placeElement != null)
                    {
                        student.ZipCode = placeElement.Element(ns + "plz")?.Value ?? string.Empty;
                        student.Place = placeElement.Element(ns + "name")?.Value ?? string.Empty;
                    }
                }

                student.Nationality = schuelerElement.Element(ns + "staatsangehoerigkeitiso")?.Value ?? string.Empty;
                student.Denomination = schuelerElement.Element(ns + "konfession")?.Value ?? string.Empty;

                // Validation runs before the guardians are read, so an invalid student is counted
                // and skipped, and a class it alone would use is not returned.
                if (string.IsNullOrEmpty(student.Error))
                {
                    student.CreateRatings(false);
                }
                else
                {
                    badStudentCount++;
                    continue;
                }

                var responsibles = schuelerElement.Element(ns + "verantwortliche");

                // First contact
                var responsible = responsibles?.Elements(ns + "verantwortlicher").Where(e => { bool isParent; return bool.TryParse(e?.Element(ns + "erziehungsberechtigt")?.Value, out isParent) && isParent; }).ToArray();
                // Guardians are kept only if erziehungsberechtigt parses as true, in document
                // order; the first of them becomes the primary contact.
                if (responsible != null && responsible.Length > 0)
                {
                    var rsElem = responsible[0];
                    personElement = rsElem.Element(ns + "person");

                    // Guardian kinds other than mother or father leave the title unset.
                    switch (rsElem.Element(ns + "art")?.Value)
                    {
                        case "vaMutter":
                            student.PrimaryContactTitle = "Frau";
                            break;

                        case "vaVater":
                            student.PrimaryContactTitle = "Herr";
                            break;
                    }

                    student.PrimaryContactLastName = personElement.Element(ns + "nachname")?.Value ?? string.Empty;
                    student.PrimaryContactFirstName = personElement.Element(ns + "vornamen")?.Value ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(student.PrimaryContactFirstName))
                    {
                        // These fallback reads can store null when the element is absent, unlike
                        // the vornamen read above.
                        student.PrimaryContactFirstName = personElement.Element(ns + "vorname")?.Value;
                        if (string.IsNullOrWhiteSpace(student.PrimaryContactFirstName))
                        {
                            student.PrimaryContactFirstName = personElement.Element(ns + "rufname")?.Value;
                        }
                    }

                    adresssenElement = personElement.Element(ns + "adressen");
                    prefAdresssenElement = adresssenElement?.Elements(ns + "adresse").FirstOrDefault(e =>
                    {
                        bool mainResidence;
                        return (bool.TryParse(e.Element(ns + "hauptwohnsitz")?.Value, out mainResidence)) && mainResidence;
                    });

                    if (prefAdresssenElement != null)
                    {
                        // Builds the address as street, a newline if zip or place is present, zip,
                        // a space after a non-empty zip, then place: "Weg 2", "12345", "Ort" gives
                        // "Weg 2", newline, "12345 Ort".
                        var sb = new StringBuilder();

                        sb.Append(prefAdresssenElement.Element(ns + "strasse")?.Value ?? string.Empty);

                        var placeElement = prefAdresssenElement.Element(ns + "ort");
                        if (placeElement != null)
                        {
                            var zipCode = placeElement.Element(ns + "plz")?.Value ?? string.Empty;
                            var place = placeElement.Element(ns + "name")?.Value ?? string.Empty;
                            if ((!string.IsNullOrEmpty(zipCode)) || (!string.IsNullOrEmpty(place)))
                            {
                                sb.AppendLine();
                            }
                            sb.Append(zipCode);
                            if (!string.IsNullOrEmpty(zipCode))
                            {
                                sb.Append(" ");
                            }
                            sb.Append(place);

                            // Assigned only when an ort element exists, so an address holding just
                            // a street leaves the contact address unset.
                            student.PrimaryContactAddress = sb.ToString();
                        }
                    }
                }

                // Second contact
                responsible = responsibles?.Elements(ns + "verantwortlicher").Where(e => { bool isParent; return bool.TryParse(e?.Element(ns + "erziehungsberechtigt")?.Value, out isParent) && isParent; }).ToArray();
                // The same filter is evaluated again, and the second guardian with custody, if
                // there is one, becomes the secondary contact.
                if (responsible != null && responsible.Length > 1)
                {
                    var rsElem = responsible[1];
                    personElement = rsElem.Element(ns + "person");

                    switch (rsElem.Element(ns + "art")?.Value)
                    {
                        case "vaMutter":
                            student.SecondaryContactTitle = "Frau";
                            break;

                        case "vaVater":
                            student.SecondaryContactTitle = "Herr";
                            break;
                    }

                    student.SecondaryContactLastName = personElement.Element(ns + "nachname")?.Value ?? string.Empty;
                    student.SecondaryContactFirstName = personElement.Element(ns + "vornamen")?.Value ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(student.SecondaryContactFirstName))
                    {
                        student.SecondaryContactFirstName = personElement.Element(ns + "vorname")?.Value;
                        if (string.IsNullOrWhiteSpace(student.SecondaryContactFirstName))
                        {
                            student.SecondaryContactFirstName = personElement.Element(ns + "rufname")?.Value;
                        }
                    }

                    // Same main-residence selection and address format as the primary contact.
                    adresssenElement = personElement.Element(ns + "adressen");
                    prefAdresssenElement = adresssenElement?.Elements(ns + "adresse").FirstOrDefault(e =>
                    {
                        bool mainResidence;
                        return (bool.TryParse(e.Element(ns + "hauptwohnsitz")?.Value, out mainResidence)) && mainResidence;
                    });

                    if (prefAdresssenElement != null)
                    {
                        var sb = new StringBuilder();

                        sb.Append(prefAdresssenElement.Element(ns + "strasse")?.Value ?? string.Empty);

                        var placeElement = prefAdresssenElement.Element(ns + "ort");
                        if (placeElement != null)
                        {
                            var zipCode = placeElement.Element(ns + "plz")?.Value ?? string.Empty;
                            var place = placeElement.Element(ns + "name")?.Value ?? string.Empty;
                            if ((!string.IsNullOrEmpty(zipCode)) || (!string.IsNullOrEmpty(place)))
                            {
                                sb.AppendLine();
                            }
                            sb.Append(zipCode);
                            if (!string.IsNullOrEmpty(zipCode))
                            {
                                sb.Append(" ");
                            }
                            sb.Append(place);

                            student.SecondaryContactAddress = sb.ToString();
                        }
                    }
                }

                // Only students that passed validation reach this point.
                students.Add(student);

                // Newly created classes are returned once, however many students share them;
                // reused repository classes never are.
                if (schoolClass.IsNew && !schoolClasses.Contains(schoolClass))
                {
                    schoolClasses.Add(schoolClass);
                }
            }

            return 0;
        }
    }
}
