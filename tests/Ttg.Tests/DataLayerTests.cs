/*
 * Integration tests of the data layer against the shared test database. Each test builds classes,
 * students, subjects, ratings, settings, text modules or appointments through the model classes
 * and saves them. It then checks the stored rows with DatabaseFixture.Count, or reads a second
 * copy with DatabaseFixture.Reload. All tests use one database that is not emptied between them,
 * so each test gives its objects distinct names and checks rows by Id.
 */
using System;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    /// <summary>
    /// Joins the "Database" collection, so xUnit passes in the single DatabaseFixture built for the
    /// collection, whose constructor has already loaded the schema.
    /// </summary>
    [Collection("Database")]
    public class DataLayerTests
    {
        private readonly DatabaseFixture fixture;

        public DataLayerTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Saves the class at once so that students created afterwards can refer to a stored class;
        /// the class year is 5 unless another is given.
        /// </summary>
        private static SchoolClass CreateSchoolClass(string name, int classYear = 5)
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = name;
            schoolClass.ClassYear = classYear;
            schoolClass.Save();
            return schoolClass;
        }

        /// <summary>
        /// Sets last name, first name and gender, the fields the validation test requires, plus a
        /// birthday, and saves the student.
        /// </summary>
        private static Student CreateStudent(SchoolClass schoolClass, string lastName)
        {
            var student = Student.CreateNew(schoolClass, true);
            student.LastName = lastName;
            student.FirstName = "Lena";
            student.Gender = "w";
            student.Birthday = new DateTime(2014, 3, 9);
            student.Save();
            return student;
        }

        [Fact]
        public void LoadDatabase_CreatesEveryTableWithForeignKeys()
        {
            // IsLoaded holds the result of LoadDatabase from the fixture's constructor.
            Assert.True(fixture.IsLoaded);

            // Each of the seven tables must appear exactly once in information_schema for this
            // process's test schema.
            foreach (var table in new[] { "SchoolClasses", "Students", "Subjects", "Ratings", "TextModules", "Appointments", "Settings" })
            {
                Assert.Equal(1L, DatabaseFixture.Count("information_schema.TABLES", $"TABLE_SCHEMA = '{DatabaseFixture.DatabaseName}' AND TABLE_NAME = '{table}'"));
            }

            // Each KEY_COLUMN_USAGE row with a REFERENCED_TABLE_NAME is one foreign-key column, so
            // 2 means exactly two columns of Ratings reference other tables.
            Assert.Equal(2L, DatabaseFixture.Count("information_schema.KEY_COLUMN_USAGE",
                $"TABLE_SCHEMA = '{DatabaseFixture.DatabaseName}' AND TABLE_NAME = 'Ratings' AND REFERENCED_TABLE_NAME IS NOT NULL"));
        }

        [Fact]
        public void SavedObjects_AreLoadedBackWithReferencesPicturesAndQuotes()
        {
            var schoolClass = CreateSchoolClass("5a Laden");
            var student = Student.CreateNew(schoolClass, true);
            // The apostrophe in the name and the backslashes in the note check quoting and
            // escaping on the round trip; the picture checks a binary column byte for byte.
            student.LastName = "O'Neill";
            student.FirstName = "Finn";
            student.Gender = "m";
            student.Birthday = new DateTime(2014, 5, 17);
            student.Picture = new byte[] { 0xFF, 0xD8, 0x00, 0x27, 0x42 };
            student.Note = @"Zeugnis in C:\Schule\neu";
            student.Save();

            var subject = Subject.CreateNew(true);
            subject.Title = "Mathematik Laden";
            // 1.5 checks that the weight keeps its fraction.
            subject.Weight = 1.5m;
            subject.IsVisible5 = true;
            subject.IsCoreSubject = true;
            subject.Save();

            var rating = Rating.CreateNew(student, subject, true);
            rating.Current = "2-";
            rating.Save();

            // Reload returns a new instance read from the table; Assert.Same shows its class
            // reference is resolved to the instance already in memory, not to a new copy.
            var loadedStudent = DatabaseFixture.Reload(student);
            Assert.Same(schoolClass, loadedStudent.SchoolClass);
            Assert.Equal("O'Neill", loadedStudent.LastName);
            Assert.Equal(student.Picture, loadedStudent.Picture);
            Assert.Equal(student.Note, loadedStudent.Note);
            Assert.Equal(new DateTime(2014, 5, 17), loadedStudent.Birthday);
            Assert.False(loadedStudent.IsNew);
            Assert.False(loadedStudent.HasChanged);

            var loadedSubject = DatabaseFixture.Reload(subject);
            Assert.Equal(1.5m, loadedSubject.Weight);
            Assert.True(loadedSubject.IsVisible5);
            Assert.True(loadedSubject.IsCoreSubject);

            var loadedRating = DatabaseFixture.Reload(rating);
            Assert.Same(student, loadedRating.Student);
            Assert.Same(subject, loadedRating.Subject);
            Assert.Equal("2-", loadedRating.Current);

            // Editing a loaded object sets HasChanged, and the second Save updates the existing
            // row, which the reload then reads.
            student.FirstName = "Fiona";
            Assert.True(student.HasChanged);
            student.Save();
            Assert.Equal("Fiona", DatabaseFixture.Reload(student).FirstName);
        }

        [Fact]
        public void TimeRatings_StartFromTheirOwnLegacyValues()
        {
            var student = CreateStudent(CreateSchoolClass("5f Fehlzeiten"), "Fehlzeit");
            // These are set in memory only; each getter returns its value as text, 5m giving "5".
            student.Absence = 5m;
            student.AbsenceWithoutExcuse = 2m;
            student.Delay = 1m;

            Assert.Equal("5", student.GetAbsence());
            Assert.Equal("2", student.GetAbsenceWithoutExcuse());
            Assert.Equal("1", student.GetDelay());
        }

        [Fact]
        public void LoadingAnInclusionStudent_StoresTheInclusionTag()
        {
            var student = CreateStudent(CreateSchoolClass("4a Inklusion", 4), "Inklusiv");
            // Writes the row directly, past the model: the IsInclusion flag is set and Tags
            // emptied.
            DatabaseFixture.Execute($"UPDATE Students SET IsInclusion = 1, Tags = '' WHERE Id = '{student.Id}'");

            var loaded = DatabaseFixture.Reload(student);

            Assert.True(loaded.HasInclusionTag);
            // After the reload the row holds IsInclusion = 0 and Tags = 'RIK', so loading moved
            // the flag into the tags and wrote that back to the table.
            Assert.Equal(1L, DatabaseFixture.Count("Students", $"Id = '{student.Id}' AND IsInclusion = 0 AND Tags = 'RIK'"));
        }

        [Fact]
        public void DeletingSchoolClass_CascadesToStudentsAndRatings()
        {
            var schoolClass = CreateSchoolClass("6b Löschen", 6);
            var student = CreateStudent(schoolClass, "Löschmann");
            var subject = Subject.CreateNew(true);
            subject.Title = "Sport Löschen";
            subject.Save();
            var rating = Rating.CreateNew(student, subject, true);
            rating.Save();
            Assert.Equal(1L, DatabaseFixture.Count("Ratings", $"Student = '{student.Id}'"));

            // Deleting the class removes its students and their ratings from the tables and from
            // the in-memory repositories.
            schoolClass.Delete();

            Assert.True(schoolClass.IsDeleted);
            Assert.Equal(0L, DatabaseFixture.Count("SchoolClasses", $"Id = '{schoolClass.Id}'"));
            Assert.Equal(0L, DatabaseFixture.Count("Students", $"Id = '{student.Id}'"));
            Assert.Equal(0L, DatabaseFixture.Count("Ratings", $"Student = '{student.Id}'"));
            Assert.DoesNotContain(student, Student.Repository);
            Assert.DoesNotContain(rating, Rating.Repository);

            // The subject is outside the cascade from the class and is deleted on its own.
            subject.Delete();
            Assert.Equal(0L, DatabaseFixture.Count("Subjects", $"Id = '{subject.Id}'"));
            Assert.DoesNotContain(subject, Subject.Repository);
        }

        [Fact]
        public void MovingStudent_RecountsBothClasses()
        {
            var first = CreateSchoolClass("7a Wechsel", 7);
            var second = CreateSchoolClass("7b Wechsel", 7);
            var student = CreateStudent(first, "Wechsler");
            Assert.Equal(1, first.StudentCount);

            // Saving the moved student lowers the old class's count from 1 to 0, raises the new
            // one's from 0 to 1 and rewrites the SchoolClass column.
            student.SchoolClass = second;
            student.Save();

            Assert.Equal(0, first.StudentCount);
            Assert.Equal(1, second.StudentCount);
            Assert.Equal(1L, DatabaseFixture.Count("Students", $"Id = '{student.Id}' AND SchoolClass = '{second.Id}'"));
        }

        [Fact]
        public void Settings_AreStoredWithTheirTypeAndUpdatedInPlace()
        {
            // Setting a name twice updates the existing entry; the count of 1 below shows no
            // second row, and Get returns the later value 3.
            Setting.Set("MinClassYear", 1);
            Setting.Set("MinClassYear", 3);
            // The enum is stored with its assembly-qualified type name, which lets Get return an
            // ImportMode instead of text.
            Setting.Set("Test.ImportMode", ImportMode.Update);

            Assert.Equal(3, Setting.Get("MinClassYear"));
            Assert.Equal(ImportMode.Update, Setting.Get("Test.ImportMode"));
            Assert.Null(Setting.Get("Test.Missing"));
            Assert.Equal(1L, DatabaseFixture.Count("Settings", "Name = 'MinClassYear'"));
            Assert.Equal("Jalbebex.Ttg.Data.ImportMode, Ttg", DatabaseFixture.Execute("SELECT TypeName FROM Settings WHERE Name = 'Test.ImportMode'"));

            var setting = Setting.Repository.First(s => s.Name == "MinClassYear");
            // The table keeps the value as text, so 3 comes back as "3".
            Assert.Equal("3", DatabaseFixture.Reload(setting).Value);

            // A value whose enum name no longer exists is read as no value.
            Setting.Repository.First(s => s.Name == "Test.ImportMode").Value = "Gelöscht";
            // The value is changed only on the repository entry, without Save, so Get reads the
            // in-memory entry.
            Assert.Null(Setting.Get("Test.ImportMode"));
        }

        [Fact]
        public void Tags_AreSetClearedAndStored()
        {
            var student = CreateStudent(CreateSchoolClass("8a Tags", 8), "Tagger");

            // Tags match without regard to case: "rik" adds nothing, while "HS" added through
            // TagList counts too, giving two tags.
            student.SetTag("RIK");
            student.SetTag("rik");
            student.TagList.Add("HS");
            Assert.Equal(2, student.GetTagCount());
            Assert.True(student.IsTagSet("HS"));
            Assert.True(student.HasInclusionTag);

            // Tags keep insertion order and the spelling of the first SetTag.
            Assert.Equal(new object[] { "RIK", "HS" }, student.TagList.Cast<object>().ToList());

            // ClearTag returns true when it removed the tag and false when the tag was not set.
            Assert.True(student.ClearTag("HS"));
            Assert.False(student.ClearTag("HS"));
            student.Save();

            Assert.Equal(new[] { "RIK" }, DatabaseFixture.Reload(student).GetAllTags());
        }

        [Fact]
        public void Validation_ReportsEmptyRequiredValues()
        {
            // A new class has no name, and its year is cleared here, so Error names both fields by
            // their labels.
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassYear = null;
            Assert.Contains("Klassenbezeichnung", schoolClass.Error);
            Assert.Contains("Jahrgang", schoolClass.Error);

            // A save that fails validation stores nothing: the object joins neither the repository
            // nor the table.
            schoolClass.Save();
            Assert.DoesNotContain(schoolClass, SchoolClass.Repository);
            Assert.Equal(0L, DatabaseFixture.Count("SchoolClasses", $"Id = '{schoolClass.Id}'"));

            var student = Student.CreateNew(CreateSchoolClass("9a Prüfen", 9), true);
            Assert.Equal("Der Wert von »Nachname« darf nicht leer sein.", student["LastName"]);
            student.LastName = "Prüfer";
            student.FirstName = "Paul";
            student.Gender = "m";
            // With last name, first name and gender set, Error is an empty string even though the
            // birthday is unset.
            Assert.Equal(string.Empty, student.Error);

            var subject = Subject.CreateNew(true);
            // A title containing "!" gives an error message for Title.
            subject.Title = "Deutsch!";
            Assert.NotNull(subject["Title"]);
        }

        [Fact]
        public void TextModulesAndAppointments_AreLoadedBack()
        {
            var textModule = TextModule.CreateNew(true);
            textModule.Packet = "Zeugnis";
            textModule.Category = "Deutsch";
            textModule.Number = 7;
            textModule.Text = "[Vorname] liest sehr gern.";
            textModule.Flag = Framework.TextModuleFlag.Red;
            textModule.Save();

            var loadedTextModule = DatabaseFixture.Reload(textModule);
            Assert.Equal(textModule.Text, loadedTextModule.Text);
            Assert.True(loadedTextModule.IsRed);
            // Equals holds between the reloaded copy and the original, though they are different
            // instances.
            Assert.True(loadedTextModule.Equals(textModule));

            var appointment = Appointment.CreateNew(true);
            appointment.Subject = "Elternsprechtag";
            // The start has a time of day, so the check below covers hour and minute as well as
            // the date.
            appointment.Start = new DateTime(2025, 11, 20, 16, 0, 0);
            appointment.Save();

            Assert.Equal(appointment.Start, DatabaseFixture.Reload(appointment).Start);
        }
    }
}
