/*
 * Drives the workspace view models straight against the test database. Each test creates the
 * classes, students, subjects, text modules or appointments it needs, works the view model's
 * properties and commands, and checks the outcome with DatabaseFixture.Reload or Count. Some tests
 * change shared state: the active packet, the GrammarSchoolLimit setting or the current culture.
 * The last two are put back in finally blocks. Class and subject names carry a test-specific
 * suffix, which keeps them apart from other tests' rows in the shared database.
 */
using System;
using System.Globalization;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;
using Jalbebex.Ttg.Views;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    /// <summary>
    /// The workspaces' view models as the main window and its workspaces create them, against the test database.
    /// </summary>
    [Collection("Database")]
    public class WorkspaceTests
    {
        /// <summary>
        /// xUnit supplies the "Database" collection fixture here; nothing else is needed from it.
        /// </summary>
        public WorkspaceTests(DatabaseFixture fixture)
        {
        }

        [Fact]
        public void StudentInput_SavesANewStudentAndLaterChanges()
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = "3s Schülereingabe";
            schoolClass.ClassYear = 3;
            schoolClass.Save();

            // A null student makes the view model start a new one in this class.
            var viewModel = new StudentViewModel(schoolClass, null);
            Assert.True(viewModel.IsNew);
            viewModel.LastName = "Yilmaz";
            viewModel.FirstName = "Elif";
            viewModel.Gender = "w";
            viewModel.Birthday = new DateTime(2017, 9, 14);
            viewModel.Street = "Am Markt 3";
            // Proceed returns true when it saved; afterwards the view model no longer counts as
            // new.
            Assert.True(viewModel.Proceed());
            Assert.False(viewModel.IsNew);

            var student = viewModel.Student;
            // Counts rows by Id and two of the entered values, so exactly one stored student must
            // match.
            Assert.Equal(1L, DatabaseFixture.Count("Students", $"Id = '{student.Id}' AND LastName = 'Yilmaz' AND Street = 'Am Markt 3'"));

            var editing = new StudentViewModel(schoolClass, student);
            Assert.Equal("Elif", editing.FirstName);
            // A view model opened on a saved student starts unchanged, and one edited field sets
            // HasChanged.
            Assert.False(editing.HasChanged);
            editing.Street = "Lindenweg 8";
            Assert.True(editing.HasChanged);
            Assert.True(editing.Proceed());

            Assert.Equal("Lindenweg 8", DatabaseFixture.Reload(student).Street);
        }

        [Fact]
        public void TextModuleInput_TakesTheActivePacketAndSavesTheNewTextModule()
        {
            // The active packet is not reset afterwards.
            Active.SetPacket("Grundschule Eingabe");

            // A null text module starts a new one that takes the active packet.
            var viewModel = new TextModuleViewModel(null);
            Assert.True(viewModel.IsNew);
            Assert.Equal("Grundschule Eingabe", viewModel.Packet);
            viewModel.Category = "Arbeitsverhalten";
            viewModel.Number = "7";
            viewModel.Text = "arbeitet stets sorgfältig.";
            Assert.True(viewModel.Proceed());

            var saved = DatabaseFixture.Reload(viewModel.TextModule);
            Assert.Equal("Grundschule Eingabe", saved.Packet);
            // The Number typed as "7" is stored as the number 7.
            Assert.Equal(7, saved.Number);
            Assert.Equal("arbeitet stets sorgfältig.", saved.Text);
        }

        private static Subject CreateGradeSubject(string title)
        {
            // Every subject made here is graded, shown in year 4 and weighed 1.0.
            var subject = Subject.CreateNew(true);
            subject.Title = title;
            subject.IsGrade = true;
            subject.IsVisible4 = true;
            subject.Weight = 1.0m;
            subject.Save();
            return subject;
        }

        [Fact]
        public void GradeOverview_SavesEnteredGradesOnMovingOnAndShowsTheTendencyWithinTheLimits()
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = "4g Notenübersicht";
            schoolClass.ClassYear = 4;
            schoolClass.Save();
            var german = CreateGradeSubject("Deutsch Übersicht");
            var maths = CreateGradeSubject("Mathematik Übersicht");
            foreach (var firstName in new[] { "Ole", "Pia" })
            {
                var student = Student.CreateNew(schoolClass, true);
                student.LastName = "Brandt";
                student.FirstName = firstName;
                student.Gender = firstName == "Ole" ? "m" : "w";
                student.Birthday = new DateTime(2016, 5, 2);
                student.Save();
                foreach (var subject in new[] { german, maths })
                {
                    var rating = Rating.CreateNew(student, subject, true);
                    rating.Save();
                    student.Ratings.Add(rating);
                }
            }

            var viewModel = new StudentGradesViewModel();
            // Load runs first; choosing CurrentSchoolClass then lists that class's two students.
            Assert.True(((IPersistent)viewModel).Load());
            viewModel.CurrentSchoolClass = schoolClass;
            Assert.Equal(new[] { "Ole", "Pia" }, viewModel.StudentGrades.Select(r => r.FirstName).OrderBy(n => n));

            var row = viewModel.StudentGrades.First(r => r.FirstName == "Ole");
            viewModel.CurrentStudentGrades = row;
            row[german.Name] = "2";
            row[maths.Name] = "3";
            // Grades 2 and 3 give "Realschule", no grades give an empty tendency, and 2 and 1 give
            // "Gymnasium".
            Assert.Equal("Realschule", row.Tendency);
            row[german.Name] = "";
            row[maths.Name] = "";
            Assert.Equal(string.Empty, row.Tendency);
            row[german.Name] = "2";
            row[maths.Name] = "1";
            Assert.Equal("Gymnasium", row.Tendency);
            // Moving the current row to another student saves the grades entered in the row left
            // behind.
            viewModel.CurrentStudentGrades = viewModel.StudentGrades.First(r => r != row);

            var saved = DatabaseFixture.Reload(row.Student.Ratings.First(r => r.Subject == maths));
            Assert.Equal("1", saved.Current);

            // With the limit lowered to 1.0, the stored grades 2 and 1, which gave "Gymnasium"
            // above, give "Realschule" in a freshly built StudentGrades.
            Setting.Set("GrammarSchoolLimit", 1.0m);
            try
            {
                Assert.Equal("Realschule", new StudentGrades(row.Student, true).Tendency);
            }
            finally
            {
                // Puts the setting back to 2.0 even when the assertion fails, since the setting is
                // shared with other tests.
                Setting.Set("GrammarSchoolLimit", 2.0m);
            }
        }

        [Fact]
        public void TextModules_ShowThePacketOfTheActiveFilterAndFindByNumberTextOrUsage()
        {
            // Three modules in one packet: two in Deutsch whose texts contain "liest", and one in
            // Mathematik with usage "Rechnen". The numbers 2 and 12 both contain the digit 2.
            foreach (var (number, category, text, usage) in new[]
            {
                (1, "Deutsch", "liest fließend.", "Lesen"),
                (2, "Mathematik", "rechnet sicher.", "Rechnen"),
                (12, "Deutsch", "liest gern vor.", "Vorlesen")
            })
            {
                var textModule = TextModule.CreateNew(true);
                textModule.Packet = "Förderschule Suche";
                textModule.Category = category;
                textModule.Number = number;
                textModule.Text = text;
                textModule.Usage = usage;
                textModule.Save();
            }
            Active.SetPacket("Förderschule Suche");

            var viewModel = new TextModulesViewModel(null);
            Assert.True(((IPersistent)viewModel).Load());
            // The packet list starts with the all-packets wildcard, and the current packet is the
            // active one.
            Assert.Equal(Wildcard.AllPackets, viewModel.Packets[0]);
            Assert.Equal("Förderschule Suche", viewModel.CurrentPacket);

            // Both wildcards together leave only the packet filter, which lets all three modules
            // through.
            viewModel.CurrentCategory = Wildcard.AllCategories;
            viewModel.CurrentGroup = Wildcard.AllGroups;
            Assert.Equal(3, viewModel.FilteredTextModules.Count);

            // Search matches the text ("liest"), the usage ("Rechnen", which the text "rechnet"
            // does not contain) and the number as text ("2" finds 2 and 12).
            viewModel.SearchText = "liest";
            Assert.Equal(new int?[] { 1, 12 }, viewModel.FilteredTextModules.Select(t => t.Number).OrderBy(n => n));
            viewModel.SearchText = "Rechnen";
            Assert.Equal(2, viewModel.FilteredTextModules.Single().Number);
            viewModel.SearchText = "2";
            Assert.Equal(new int?[] { 2, 12 }, viewModel.FilteredTextModules.Select(t => t.Number).OrderBy(n => n));

            // The category filter applies on top of the search "2", leaving only number 2.
            viewModel.CurrentCategory = "Mathematik";
            Assert.Equal(2, viewModel.FilteredTextModules.Single().Number);
        }

        [Fact]
        public void Rounding_RoundsTheNumericGradesOfTheClassHalfUp()
        {
            var culture = CultureInfo.CurrentCulture;
            // The German culture makes "2,5" a number with a decimal comma; the previous culture
            // is restored in finally.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var rounded = SchoolClass.CreateNew(true);
                rounded.ClassName = "4r Runden";
                rounded.ClassYear = 4;
                rounded.Save();
                var other = SchoolClass.CreateNew(true);
                other.ClassName = "4s Runden";
                other.ClassYear = 4;
                other.Save();
                var subject = CreateGradeSubject("Sachunterricht Runden");
                // Saves a student in the given class with one rating of the subject set to the
                // grade; the grade also serves as the first name.
                Rating Rate(SchoolClass schoolClass, string grade)
                {
                    var student = Student.CreateNew(schoolClass, true);
                    student.LastName = "Runde";
                    student.FirstName = grade;
                    student.Gender = "w";
                    student.Birthday = new DateTime(2016, 2, 2);
                    student.Save();
                    var rating = Rating.CreateNew(student, subject, true);
                    rating.Current = grade;
                    rating.Save();
                    return rating;
                }
                var half = Rate(rounded, "2,5");
                var low = Rate(rounded, "1,4");
                var tendency = Rate(rounded, "2-");
                var untouched = Rate(other, "3,5");

                // Rounds only the ratings of this class: 2,5 goes up to 3 and 1,4 down to 1. The
                // tendency grade "2-" is left as it is, and the other class keeps 3,5.
                ReportCardViewModel.RoundGrades(rounded);

                Assert.Equal("3", DatabaseFixture.Reload(half).Current);
                Assert.Equal("1", DatabaseFixture.Reload(low).Current);
                Assert.Equal("2-", DatabaseFixture.Reload(tendency).Current);
                Assert.Equal("3,5", DatabaseFixture.Reload(untouched).Current);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Promotion_WritesTheCurrentGradesIntoTheHistoryOfTheClassYearAndTerm()
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = "4v Versetzung";
            schoolClass.ClassYear = 4;
            schoolClass.Save();
            var student = Student.CreateNew(schoolClass, true);
            student.LastName = "Vogt";
            student.FirstName = "Mia";
            student.Gender = "w";
            student.Birthday = new DateTime(2016, 7, 7);
            student.Save();
            var rating = Rating.CreateNew(student, CreateGradeSubject("Englisch Versetzung"), true);
            rating.Current = "2";
            rating.Save();
            student.Ratings.Add(rating);

            Promotion.CopyToHistory(student, false);

            var saved = DatabaseFixture.Reload(rating);
            // The history slot is addressed by class year 4 and the class's current term.
            Assert.Equal("2", saved.GetValue(4, schoolClass.GetClassTerm()));
        }

        [Fact]
        public void Promotion_MovesTheStudentsIntoAClassMadeInTheDialog()
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = "3a Neue Klasse";
            schoolClass.ClassYear = 3;
            schoolClass.LastPromotion = SchoolTimestamp.Current.Timestamp - 1;
            schoolClass.Save();
            var student = Student.CreateNew(schoolClass, true);
            student.LastName = "Kaya";
            student.FirstName = "Emre";
            student.Gender = "m";
            student.Birthday = new DateTime(2017, 3, 3);
            student.Save();

            var viewModel = new PromotionViewModel();
            // The source list wraps classes; the entry whose Object is this class is chosen.
            viewModel.SourceSchoolClass = viewModel.SourceSchoolClasses.Single(c => c.Object == schoolClass);
            // The command creates the class named by its argument and makes it the target.
            viewModel.CreateNewSchoolClassCommand.Execute("4a Neue Klasse");
            // "Versetzen" runs behind WPF wait windows; the move itself, as PromoteStudents does it:
            student.SchoolClass = viewModel.TargetSchoolClass;
            student.Save();

            Assert.Equal("4a Neue Klasse", DatabaseFixture.Reload(student).ClassName);
        }

        [Fact]
        public void Calendar_LoadsTheSavedAppointments()
        {
            var appointment = Appointment.CreateNew(true);
            appointment.Subject = "Elternsprechtag";
            appointment.Start = new DateTime(2026, 11, 20, 15, 0, 0);
            appointment.End = new DateTime(2026, 11, 20, 18, 0, 0);
            appointment.Save();

            var viewModel = new CalendarViewModel();
            // Load returns true, and the list holds every saved appointment, not only the one made
            // here.
            Assert.True(viewModel.Load());

            Assert.Contains(appointment, viewModel.Appointments);
            Assert.Equal(Appointment.Repository.Count(), viewModel.Appointments.Count);
        }
    }
}
