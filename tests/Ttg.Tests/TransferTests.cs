/*
 * Drives the foreign-data transfers on files the tests write themselves: dBASE tables built by
 * WriteDbf, a zipped XML export, and delimited text files mapped through DynamicTransferViewModel.
 * Create builds a transfer without running its constructor and sets only its private source
 * fields. LoadStudents calls the transfer's non-public LoadStudents by reflection and unpacks its
 * three out values. Save then writes the loaded classes, students and ratings to the test
 * database, so DatabaseFixture.Reload can read them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Data.Transfers;
using Jalbebex.Ttg.Data.Transfers.DynamicDatabases;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    /// <summary>
    /// The transfers read their sources as the program does; the file choice and the student selection are dialogs, so the
    /// test hands the file over and saves what the transfer loaded.
    /// </summary>
    [Collection("Database")]
    public class TransferTests
    {
        /// <summary>
        /// A new GUID folder per instance; xUnit creates one instance per test, so each test writes
        /// into its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TransferTests", Guid.NewGuid().ToString("N"));

        public TransferTests()
        {
            Directory.CreateDirectory(folder);
            // Makes code page 858 resolvable for Encoding.GetEncoding in WriteDbf.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        [Fact]
        public void WinSchool_ReadsOneClassPerFileWithParentsAndUmlauts()
        {
            string path = Path.Combine(folder, "7c.dbf");
            // Three rows, of which one is counted bad; the third is the only one without a last
            // name. The ":D" suffix marks the birthday column as a date.
            WriteDbf(path,
                new[] { "S_NAME", "S_VORNAME", "S_GEBURTSD:D", "GESCHLECHT", "S_STRAßE", "S_PLZ", "S_ORT", "S_TELEFON", "E_NAME", "E_VORNAME", "E_STRAßE", "E_PLZ", "E_WOHNORT", "E_TELEFON" },
                new object[] { "Müller", "Jörg", new DateTime(2013, 5, 2), "männlich", "Gartenstraße 3", "30159", "Hannover", "0511 1", "Müller", "Käthe", "Am Ring 1", "30161", "Hannover", "0511 2" },
                new object[] { "Öztürk", "Aylin", new DateTime(2013, 1, 9), "w", "Weg 5", "30159", "Hannover", null, "Öztürk", "Can", null, null, null, "0511 3" },
                new object[] { null, "Ohne", new DateTime(2013, 1, 9), "w", null, null, null, null, null, null, null, null, null, null });

            // The file path is the transfer's only input; no constructor or dialog runs.
            var transfer = Create<WinSchoolTransfer>(("path", path));
            Assert.Equal(Transfer.Success, LoadStudents(transfer, out var schoolClasses, out var students, out int bad));

            Assert.Equal(1, bad);
            // Class name and year come from the file name: "7c.dbf" gives class "7c" in year 7.
            SchoolClass schoolClass = Assert.Single(schoolClasses.Distinct());
            Assert.Equal("7c", schoolClass.ClassName);
            Assert.Equal(7, schoolClass.ClassYear);

            Save(schoolClasses.Distinct(), students);
            Student joerg = DatabaseFixture.Reload(students.Single(s => s.FirstName == "Jörg"));
            Assert.Equal("Müller", joerg.LastName);
            // The long form "männlich" is stored as "m".
            Assert.Equal("m", joerg.Gender);
            Assert.Equal(new DateTime(2013, 5, 2), joerg.Birthday);
            Assert.Equal("Gartenstraße 3", joerg.Street);
            Assert.Equal("Käthe", joerg.PrimaryContactFirstName);
            // The parent's street, ZIP code and place join into a two-line address.
            Assert.Equal("Am Ring 1\r\n30161 Hannover", joerg.PrimaryContactAddress);
            Assert.Equal("0511 2", joerg.PrimaryContactTelephone);

            Student ayse = students.Single(s => s.FirstName == "Aylin");
            Assert.Equal("w", ayse.Gender);
            // With E_STRAßE, E_PLZ and E_WOHNORT empty, the contact address is the student's own:
            // "Weg 5" and "30159 Hannover".
            Assert.Equal("Weg 5\r\n30159 Hannover", ayse.PrimaryContactAddress);
            Assert.Equal("0511 3", ayse.PrimaryContactTelephone);
            // Every loaded student carries one rating per subject in the repository.
            Assert.Equal(Subject.Repository.Count, ayse.Ratings.Count);
        }

        [Fact]
        public void Sibank_ReadsClassesContactsAndDistrict()
        {
            string path = Path.Combine(folder, "SCHUELER.dbf");
            // KLASSE gives the class per row, so one file yields two classes. TITEL_W and TITEL_M
            // are empty for Lotta and set for Tom's mother.
            WriteDbf(path,
                new[] { "KLASSE", "NAME", "VORNAME", "GEBOREN:D", "GESCHLECHT", "STRASSE", "PLZ", "ORT", "ORTSTEIL", "TELEFON", "TITEL_W", "NAME_W", "VORNAME_W", "TITEL_M", "NAME_M", "VORNAME_M" },
                new object[] { "3a Sibank", "Schäfer", "Lotta", new DateTime(2016, 7, 1), "w", "Dorfstr. 1", "31785", "Hameln", "Afferde", "05151 9", null, "Schäfer", "Eva", null, "Schäfer", "Ole" },
                new object[] { "4b Sibank", "Brandt", "Tom", new DateTime(2015, 2, 3), "m", null, null, "Hameln", null, null, "Frau Dr.", "Brandt", "Ina", null, null, null });

            var transfer = Create<SibankTransfer>(("path", path));
            Assert.Equal(Transfer.Success, LoadStudents(transfer, out var schoolClasses, out var students, out int bad));

            Assert.Equal(0, bad);
            // The years 3 and 4 come from the leading digits of "3a Sibank" and "4b Sibank".
            Assert.Equal(new[] { 3, 4 }, schoolClasses.Select(c => c.ClassYear.Value).OrderBy(y => y));

            Save(schoolClasses.Distinct(), students);
            Student lotta = DatabaseFixture.Reload(students.Single(s => s.FirstName == "Lotta"));
            Assert.Equal("3a Sibank", lotta.SchoolClass.ClassName);
            Assert.Equal("w", lotta.Gender);
            // ORT and ORTSTEIL are joined with " - ", and the address uses that joined place.
            Assert.Equal("Hameln - Afferde", lotta.Place);
            Assert.Equal("Dorfstr. 1\r\n31785 Hameln - Afferde", lotta.PrimaryContactAddress);
            // Empty TITEL_W and TITEL_M default to "Frau" and "Herr"; a title in the file, as for
            // Tom, is kept as it stands.
            Assert.Equal("Frau", lotta.PrimaryContactTitle);
            Assert.Equal("Eva", lotta.PrimaryContactFirstName);
            Assert.Equal("Herr", lotta.SecondaryContactTitle);
            Assert.Equal("Ole", lotta.SecondaryContactFirstName);
            Assert.Equal("05151 9", lotta.PrimaryContactTelephone);

            Student tom = students.Single(s => s.FirstName == "Tom");
            Assert.Equal("Frau Dr.", tom.PrimaryContactTitle);
            // Tom has no street or ZIP code, so the first line of the address is empty and the
            // second holds only the place.
            Assert.Equal("\r\nHameln", tom.PrimaryContactAddress);
        }

        [Fact]
        public void SibankXml_ReadsTheZippedExportWithGuardians()
        {
            // Two students: the first has two addresses and two class entries; the second has no
            // class and is neither loaded nor counted bad. The mother is marked as not a guardian.
            const string xml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<export xmlns=""http://www.sibank.de/export"">
  <schueler>
    <person><nachname>Krüger</nachname><vornamen>Mia Sophie</vornamen><rufname>Mia</rufname><geburtsdatum>2015-06-30</geburtsdatum><geschlecht>gWeiblich</geschlecht>
      <adressen><adresse><hauptwohnsitz>false</hauptwohnsitz><strasse>Alt 1</strasse></adresse><adresse><hauptwohnsitz>true</hauptwohnsitz><strasse>Neu 2</strasse><ort><plz>38100</plz><name>Braunschweig</name></ort></adresse></adressen></person>
    <jahrgangsdatenliste><jahrgangsdaten><gruppenbezeichnung>3x</gruppenbezeichnung><jahrgangsstufe>3</jahrgangsstufe></jahrgangsdaten><jahrgangsdaten><gruppenbezeichnung>4x XML</gruppenbezeichnung><jahrgangsstufe>4</jahrgangsstufe></jahrgangsdaten></jahrgangsdatenliste>
    <verantwortliche>
      <verantwortlicher><art>vaVater</art><erziehungsberechtigt>true</erziehungsberechtigt><person><nachname>Krüger</nachname><vorname>Jan</vorname>
        <adressen><adresse><hauptwohnsitz>true</hauptwohnsitz><strasse>Neu 2</strasse><ort><plz>38100</plz><name>Braunschweig</name></ort></adresse></adressen></person></verantwortlicher>
      <verantwortlicher><art>vaMutter</art><erziehungsberechtigt>false</erziehungsberechtigt><person><nachname>Ohne</nachname></person></verantwortlicher>
    </verantwortliche>
  </schueler>
  <schueler><person><nachname>Ohne Klasse</nachname></person></schueler>
</export>";
            string path = Path.Combine(folder, "export.zip");
            // Writes the XML as the single entry Schueler.xml of a zip archive, UTF-8 without byte
            // order mark. The usings close the entry and the archive before the transfer opens the
            // file.
            using (var archive = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("Schueler.xml").Open(), new UTF8Encoding(false)))
                writer.Write(xml);

            var transfer = Create<SibankXmlTransfer>(("path", path));
            Assert.Equal(Transfer.Success, LoadStudents(transfer, out var schoolClasses, out var students, out int bad));

            Assert.Equal(0, bad);
            Student mia = Assert.Single(students);
            // Of the two class entries, the one with year 4 is used.
            Assert.Equal(("4x XML", 4), (mia.SchoolClass.ClassName, mia.SchoolClass.ClassYear.Value));
            // vornamen becomes FirstName and rufname ProperName, and gWeiblich is stored as "w".
            Assert.Equal(("Mia Sophie", "Mia", "w"), (mia.FirstName, mia.ProperName, mia.Gender));
            Assert.Equal(new DateTime(2015, 6, 30), mia.Birthday);
            // The address marked hauptwohnsitz true is used, and the other one with "Alt 1" is
            // ignored.
            Assert.Equal(("Neu 2", "38100", "Braunschweig"), (mia.Street, mia.ZipCode, mia.Place));
            // The father, art vaVater and a guardian, becomes the primary contact titled "Herr".
            Assert.Equal(("Herr", "Jan"), (mia.PrimaryContactTitle, mia.PrimaryContactFirstName));
            Assert.Equal("Neu 2" + Environment.NewLine + "38100 Braunschweig", mia.PrimaryContactAddress);
            // The mother, not a guardian, leaves the secondary contact empty.
            Assert.True(string.IsNullOrEmpty(mia.SecondaryContactLastName));

            Save(schoolClasses.Distinct(), students);
            Assert.Equal("Mia Sophie", DatabaseFixture.Reload(mia).FirstName);
        }

        /// <summary>
        /// The same two rows appear twice: as semicolon-separated text with a quoted field holding
        /// a semicolon, and as tab-separated text where that semicolon needs no quotes. In both,
        /// the second row has an unparseable date and the gender "x".
        /// </summary>
        [Theory]
        [InlineData("Klasse 5d.csv", "Klasse;Name;Vorname;Geburtstag;Geschlecht;Ort\r\n5d Text;Lange;\"Anna; Marie\";2014-03-09;weiblich;Celle\r\n5d Text;Kurz;Ben;kein Datum;x;\r\n")]
        [InlineData("Klasse 5e.txt", "Klasse\tName\tVorname\tGeburtstag\tGeschlecht\tOrt\r\n5e Text\tLange\tAnna; Marie\t2014-03-09\tweiblich\tCelle\r\n5e Text\tKurz\tBen\tkein Datum\tx\t\r\n")]
        public void Dynamic_ImportsTextFilesThroughTheColumnMapping(string fileName, string content)
        {
            string path = Path.Combine(folder, fileName);
            File.WriteAllText(path, content, Encoding.UTF8);

            // HasHeaders is set after DatabasePath. The test then expects a Table, but no
            // permission to proceed until the columns are mapped.
            var viewModel = new DynamicTransferViewModel { DatabasePath = path };
            viewModel.HasHeaders = true;
            Assert.NotNull(viewModel.Table);
            Assert.False(viewModel.CanProceed);

            // Each Map pairs a program field with a column of the file; CanProceed turns true once
            // these six are set.
            Map(viewModel, "Klasse", "Klasse");
            Map(viewModel, "Nachname", "Name");
            Map(viewModel, "Vorname", "Vorname");
            Map(viewModel, "Geburtsdatum", "Geburtstag");
            Map(viewModel, "Geschlecht", "Geschlecht");
            Map(viewModel, "Ort", "Ort");
            Assert.True(viewModel.CanProceed);

            var transfer = Create<DynamicTransfer>(("table", viewModel.Table), ("columnMapping", viewModel.ColumnMapping));
            Assert.Equal(Transfer.Success, LoadStudents(transfer, out var schoolClasses, out var students, out int bad));

            Assert.Equal(0, bad);
            // The class year 5 comes from the leading digit of the class column.
            Assert.Equal(5, Assert.Single(schoolClasses.Distinct()).ClassYear);
            Save(schoolClasses.Distinct(), students);

            Student anna = DatabaseFixture.Reload(students.Single(s => s.LastName == "Lange"));
            Assert.Equal("Anna; Marie", anna.FirstName);
            Assert.Equal("w", anna.Gender);
            Assert.Equal(new DateTime(2014, 3, 9), anna.Birthday);
            Assert.Equal("Celle", anna.Place);
            // With no parent columns mapped, the primary contact's last name is the student's own.
            Assert.Equal("Lange", anna.PrimaryContactLastName);

            Student ben = students.Single(s => s.LastName == "Kurz");
            // The gender "x" falls back to "m", and the date "kein Datum" falls back to today.
            Assert.Equal("m", ben.Gender);
            Assert.Equal(DateTime.Today, ben.Birthday);
        }

        [Fact]
        public void DbaseDatabase_ReadsTheTableForTheColumnMapping()
        {
            string path = Path.Combine(folder, "liste.dbf");
            WriteDbf(path, new[] { "NACHNAME", "GEBURT:D" }, new object[] { "Groß", new DateTime(2012, 12, 24) });

            // Load returns true and fills the out table. The ":D" suffix used by WriteDbf is gone
            // from the column name, and the value arrives as DateTime.
            Assert.True(new DbaseDatabase().Load(path, out var table));

            Assert.Equal("Groß", table.Rows[0]["NACHNAME"]);
            Assert.Equal(new DateTime(2012, 12, 24), table.Rows[0]["GEBURT"]);
        }

        [Fact]
        public void TextDatabase_RefusesAnEmptyFile()
        {
            string path = Path.Combine(folder, "leer.csv");
            File.WriteAllText(path, string.Empty);

            // An empty file gives false rather than an empty table.
            Assert.False(new TextDatabase().Load(path, out _));
        }

        [Fact]
        public void TextDatabase_RefusesAHeaderRowWithANameTwice()
        {
            string path = Path.Combine(folder, "doppelt.csv");
            File.WriteAllText(path, "Name;Vorname;Name\r\nLange;Anna;Lange\r\n");

            // A header row naming "Name" twice gives false.
            Assert.False(new TextDatabase { HasHeaders = true }.Load(path, out _));
        }

        private static void Map(DynamicTransferViewModel viewModel, string field, string column)
        {
            // Finds the position of the program field among SourceColumns and names the
            // TargetColumn at that same position. First throws when the field name is not there.
            int index = viewModel.ColumnMapping.SourceColumns.IndexOf(viewModel.ColumnMapping.SourceColumns.First(c => c.Name == field));
            viewModel.ColumnMapping.TargetColumns[index].Name = column;
        }

        private static T Create<T>(params (string Field, object Value)[] fields)
        {
            // GetUninitializedObject runs no constructor, so every field keeps its default and
            // only the named fields are set. GetField with these flags returns only private fields
            // declared on T itself; for any other name it returns null, and SetValue then throws
            // NullReferenceException.
            var transfer = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            foreach (var (name, value) in fields)
            {
                typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(transfer, value);
            }
            return transfer;
        }

        private static int LoadStudents(ForeignTransfer transfer, out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount)
        {
            // Once Invoke returns, reflection writes the method's three out parameters back into
            // this array in parameter order.
            var arguments = new object[3];
            // The int result is the transfer's status, which the tests compare with
            // Transfer.Success.
            var result = (int)transfer.GetType().GetMethod("LoadStudents", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(transfer, arguments);
            schoolClasses = (IList<SchoolClass>)arguments[0];
            students = (IList<Student>)arguments[1];
            badStudentCount = (int)arguments[2];
            return result;
        }

        private static void Save(IEnumerable<SchoolClass> schoolClasses, IEnumerable<Student> students)
        {
            // Classes are saved before the students that refer to them, and each student before
            // its ratings.
            foreach (SchoolClass schoolClass in schoolClasses)
                schoolClass.Save();
            foreach (Student student in students)
            {
                student.Save();
                foreach (Rating rating in student.Ratings)
                    rating.Save();
            }
        }

        /// <summary>
        /// Writes a dBASE III table in code page 858: fields "NAME" are text, "NAME:D" dates.
        /// </summary>
        internal static void WriteDbf(string path, string[] fields, params object[][] rows)
        {
            Encoding encoding = Encoding.GetEncoding(858);
            // "GEBURT:D" splits into the name GEBURT and type D; a name without the suffix is type
            // C.
            var names = fields.Select(f => f.Split(':')[0]).ToArray();
            var types = fields.Select(f => f.EndsWith(":D") ? 'D' : 'C').ToArray();
            // Dates take 8 bytes (yyyyMMdd), text 40.
            var lengths = types.Select(t => t == 'D' ? 8 : 40).ToArray();
            // One byte for the deletion flag comes first. For the 14 WinSchool fields, 13 of 40
            // bytes and one of 8, that is 1 + 528 = 529.
            int recordLength = 1 + lengths.Sum();

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // Version byte 0x03 marks a dBASE III table without a memo file; the next three
                // bytes are the last-update date (year since 1900, month, day).
                writer.Write((byte)0x03);
                writer.Write(new byte[] { 124, 1, 1 });
                // Record count as a four-byte little-endian int, as BinaryWriter writes it.
                writer.Write(rows.Length);
                // Header length is 32 header bytes, plus 32 per field descriptor, plus the 0x0D
                // terminator: 32 + 32 * 14 + 1 = 481 for the WinSchool table.
                writer.Write((short)(32 + 32 * fields.Length + 1));
                writer.Write((short)recordLength);
                // Reserved bytes up to the end of the 32-byte header.
                writer.Write(new byte[20]);
                for (int i = 0; i < fields.Length; i++)
                {
                    // Each descriptor is 32 bytes: the null-padded name at 0, which must fit the
                    // 11 bytes before the type byte, the type at 11 and the length at 16. The
                    // other bytes stay zero.
                    var descriptor = new byte[32];
                    encoding.GetBytes(names[i]).CopyTo(descriptor, 0);
                    descriptor[11] = (byte)types[i];
                    descriptor[16] = (byte)lengths[i];
                    writer.Write(descriptor);
                }
                // Ends the field descriptors.
                writer.Write((byte)0x0D);
                foreach (object[] row in rows)
                {
                    // A space marks the record as not deleted.
                    writer.Write((byte)' ');
                    for (int i = 0; i < fields.Length; i++)
                    {
                        // Dates are written as yyyyMMdd and null as empty text. Each value is
                        // padded to its field length but not cut, so it must fit in it.
                        string text = row[i] is DateTime date ? date.ToString("yyyyMMdd") : (string)row[i] ?? string.Empty;
                        writer.Write(encoding.GetBytes(text.PadRight(lengths[i])));
                    }
                }
                // End-of-file marker after the last record.
                writer.Write((byte)0x1A);
            }
        }
    }
}
