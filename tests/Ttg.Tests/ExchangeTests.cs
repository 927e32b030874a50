/*
 * Round-trip tests of the exchange file. NewDataExchange.Export writes students, their ratings in
 * one shared subject, text modules and templates, Import reads them back, and in the merge tests
 * Merge writes them into the database. Each test builds its own classes and students, exports
 * them, changes or deletes data in the database and checks what the import or merge restores. The
 * damaged-file test edits copies of an export as ZIP archives to see which faults make Import
 * throw and which make it return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.IO;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    /// <summary>
    /// A class with students, ratings and text modules goes through a .ttgexp file and back into the database.
    /// </summary>
    [Collection("Database")]
    public class ExchangeTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test writes its files to its own
        /// folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ExchangeTests", Guid.NewGuid().ToString("N"));
        private readonly Subject subject;

        public ExchangeTests()
        {
            Directory.CreateDirectory(folder);
            // The subject is looked up by title because the database outlives the test instances;
            // it is created and saved only when missing.
            subject = Subject.Repository.FirstOrDefault(s => s.Title == "Deutsch Weitergabe");
            if (subject == null)
            {
                subject = Subject.CreateNew(true);
                subject.Title = "Deutsch Weitergabe";
                subject.IsGrade = true;
                subject.Save();
            }
        }

        [Fact]
        public void ExportAndImport_CarryClassesStudentsRatingsTextModulesTemplatesAndNote()
        {
            SchoolClass schoolClass = CreateSchoolClass("6a Weitergabe", 6);
            Student lena = CreateStudent(schoolClass, "Lena", "2+");
            lena.Picture = new byte[] { 1, 2, 3 };
            lena.Note = "nur hier";
            lena.Save();
            Student emil = CreateStudent(schoolClass, "Emil", "3");
            var textModule = TextModule.CreateNew(true);
            textModule.Packet = "Weitergabe";
            textModule.Category = "Deutsch";
            textModule.Text = "[Vorname] schreibt <gern> & viel.";
            textModule.Save();
            string templatePath = Path.Combine(Folder.DynamicListTemplates, "Klassenliste Weitergabe.repx");
            Directory.CreateDirectory(Folder.DynamicListTemplates);
            File.WriteAllText(templatePath, "<XtraReportsLayoutSerializer />");
            File.WriteAllText(Path.ChangeExtension(templatePath, ".txt"), "Liste aller Schüler");

            // The filter drops the Note property of every type, so the imported note is empty
            // while the picture is kept. Only the template written above is exported, together
            // with the export note.
            string path = Export(new[] { lena, emil }, new[] { textModule }, new TemplateCategory("Listen", Folder.DynamicListTemplates, ".repx").Templates.Where(t => t.Path == templatePath).ToList(),
                (type, property) => property != "Note", "Für Frau Groß");

            // Import returns true for a complete file and hands back every part through its out
            // parameters.
            Assert.True(NewDataExchange.Import(path, out var students, out var subjects, out var ratings, out var textModules, out var templates, out string note, true));

            Assert.Equal("Für Frau Groß", note);
            Assert.Equal(new[] { "Emil", "Lena" }, students.Select(s => s.FirstName).OrderBy(n => n));
            // Imported students keep their own Id and the Id of their class.
            Assert.All(students, s => Assert.Equal(schoolClass.Id, s.SchoolClass.Id));
            Student importedLena = students.Single(s => s.FirstName == "Lena");
            Assert.Equal(lena.Id, importedLena.Id);
            Assert.Equal(new byte[] { 1, 2, 3 }, importedLena.Picture);
            Assert.Equal(string.Empty, importedLena.Note);
            Assert.Equal(subject.Id, Assert.Single(subjects).Id);
            Assert.Equal("2+", ratings.Single(r => r.Student == importedLena).Current);
            Assert.Equal("[Vorname] schreibt <gern> & viel.", Assert.Single(textModules).Text);
            TemplateInfo template = Assert.Single(templates);
            // The template content is the file's bytes, and its note comes from the ".txt" file
            // beside it.
            Assert.Equal("<XtraReportsLayoutSerializer />", System.Text.Encoding.UTF8.GetString(template.Content));
            Assert.Equal("Liste aller Schüler", template.Note);
        }

        [Fact]
        public void Merge_IntoADatabaseWithoutTheClass_SavesClassStudentsAndRatings()
        {
            SchoolClass schoolClass = CreateSchoolClass("6c Weitergabe", 6);
            Student paul = CreateStudent(schoolClass, "Paul", "1-");
            string path = Export(new[] { paul, CreateStudent(schoolClass, "Pia", "4") });
            // Deleting the class cascades to its students, so the merge below has to recreate the
            // class and both students under their Ids.
            schoolClass.Delete();
            Assert.Equal(0L, DatabaseFixture.Count("Students", $"Id = '{paul.Id}'"));

            Merge(path, ImportMode.Full);

            Assert.Equal(2L, DatabaseFixture.Count("Students", $"SchoolClass = '{schoolClass.Id}'"));
            // The !r.IsDeleted condition keeps Single to the rating the merge produced, even if an
            // entry for the same student and subject is still held marked as deleted.
            Rating rating = Rating.Repository.Single(r => r.Student.Id == paul.Id && r.Subject == subject && !r.IsDeleted);
            Assert.Equal("1-", DatabaseFixture.Reload(rating).Current);
        }

        [Fact]
        public void Merge_FullImportReplacesTheStudentsOfTheClass()
        {
            SchoolClass schoolClass = CreateSchoolClass("6d Weitergabe", 6);
            Student anna = CreateStudent(schoolClass, "Anna", "2");
            string path = Export(new[] { anna });
            // The second student and the rating change come after the export. The full import
            // restores the exported "2" in the same rating instance and removes the student
            // missing from the file, from both repository and table.
            Student dora = CreateStudent(schoolClass, "Dora", "5");
            Rating annasRating = Rating.Repository.Single(r => r.Student == anna && r.Subject == subject);
            annasRating.Current = "4";
            annasRating.Save();

            Merge(path, ImportMode.Full);
            Assert.Equal("2", annasRating.Current);
            Assert.DoesNotContain(dora, Student.Repository);
            Assert.Equal(0L, DatabaseFixture.Count("Students", $"Id = '{dora.Id}'"));
        }

        [Fact]
        public void Merge_KeepsTheRatingsOfClassesWithTheSameNameApart()
        {
            // Both classes share a name but differ in class year; the ratings are cleared, and the
            // merge must give each student back its own grade, so classes cannot be matched by
            // name alone.
            Student seven = CreateStudent(CreateSchoolClass("8e Weitergabe", 7), "Sieben", "1");
            Student eight = CreateStudent(CreateSchoolClass("8e Weitergabe", 8), "Acht", "2");
            string path = Export(new[] { seven, eight });
            foreach (Rating rating in Rating.Repository.Where(r => r.Subject == subject && (r.Student == seven || r.Student == eight)))
            {
                rating.Current = string.Empty;
                rating.Save();
            }

            Merge(path, ImportMode.Full);

            Assert.Equal("1", Rating.Repository.Single(r => r.Student == seven && r.Subject == subject).Current);
            Assert.Equal("2", Rating.Repository.Single(r => r.Student == eight && r.Subject == subject).Current);
        }

        [Fact]
        public void Import_RefusesDamagedFiles()
        {
            string path = Export(new[] { CreateStudent(CreateSchoolClass("6f Weitergabe", 6), "Ida", "2") });

            string noZip = Path.Combine(folder, "kaputt.ttgexp");
            // The first 100 bytes are not a readable ZIP archive, which the archive reader reports
            // as InvalidDataException.
            File.WriteAllBytes(noZip, File.ReadAllBytes(path).Take(100).ToArray());
            Assert.Throws<InvalidDataException>(() => NewDataExchange.Import(noZip, out _, out _, out _, out _, out _, out _, true));

            // Without the "JalbebexArchive.xml" entry the file is refused with
            // InvalidFileFormatException.
            string noToken = Copy(path, "ohne Kennung.ttgexp", archive => archive.GetEntry("JalbebexArchive.xml").Delete());
            Assert.Throws<InvalidFileFormatException>(() => NewDataExchange.Import(noToken, out _, out _, out _, out _, out _, out _, true));

            string badData = Copy(path, "verändert.ttgexp", archive =>
            {
                // The database entry is replaced by 64 other bytes, which Import also refuses with
                // InvalidFileFormatException.
                archive.GetEntry("Database.bin").Delete();
                using (var stream = archive.CreateEntry("Database.bin").Open())
                    stream.Write(new byte[64], 0, 64);
            });
            Assert.Throws<InvalidFileFormatException>(() => NewDataExchange.Import(badData, out _, out _, out _, out _, out _, out _, true));

            // An archive without the database entry is not an error: Import returns false.
            string backup = Copy(path, "Sicherung.ttgexp", archive => archive.GetEntry("Database.bin").Delete());
            Assert.False(NewDataExchange.Import(backup, out _, out _, out _, out _, out _, out _, true));
        }

        private SchoolClass CreateSchoolClass(string name, int classYear)
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = name;
            schoolClass.ClassYear = classYear;
            schoolClass.Save();
            return schoolClass;
        }

        /// <summary>
        /// Saves the student, creates its ratings and sets the grade on the rating for the shared
        /// subject, the only subject Export includes.
        /// </summary>
        private Student CreateStudent(SchoolClass schoolClass, string firstName, string grade)
        {
            var student = Student.CreateNew(schoolClass, true);
            student.LastName = "Weitergabe";
            student.FirstName = firstName;
            student.Gender = "w";
            student.Birthday = new DateTime(2013, 4, 1);
            student.Save();
            student.CreateRatings(true);
            Rating rating = student.Ratings.Single(r => r.Subject == subject);
            rating.Current = grade;
            rating.Save();
            return student;
        }

        /// <summary>
        /// Exports the students with the shared subject and only their ratings in it to a new file
        /// in the test folder; missing text modules and templates become empty lists, and messages
        /// are off.
        /// </summary>
        private string Export(IList<Student> students, IList<TextModule> textModules = null, IList<TemplateInfo> templates = null, Func<Type, string, bool> filter = null, string note = null)
        {
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + NewDataExchange.DefaultExtension);
            using (FileStream stream = File.Create(path))
            {
                NewDataExchange.Export(stream, students.ToList(), new List<Subject> { subject },
                    Rating.Repository.Where(r => students.Contains(r.Student) && r.Subject == subject).ToList(),
                    (textModules ?? new TextModule[0]).ToList(), templates ?? new List<TemplateInfo>(), filter, showMessages: false, exportNote: note);
            }
            return path;
        }

        /// <summary>
        /// Import must succeed; the merge then applies the given mode with an empty Guid map.
        /// </summary>
        private static void Merge(string path, ImportMode importMode)
        {
            Assert.True(NewDataExchange.Import(path, out var students, out _, out var ratings, out _, out _, out _, true));
            NewDataExchange.Merge(students, ratings, importMode, new Dictionary<Guid, Guid>());
        }

        /// <summary>
        /// Copies the export and edits the copy as a ZipArchive in update mode; disposing the
        /// archive writes the edit to the file.
        /// </summary>
        private string Copy(string path, string name, Action<ZipArchive> change)
        {
            string copy = Path.Combine(folder, name);
            File.Copy(path, copy);
            using (var archive = ZipFile.Open(copy, ZipArchiveMode.Update))
                change(archive);
            return copy;
        }
    }
}
