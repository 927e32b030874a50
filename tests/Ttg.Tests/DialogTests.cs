/*
 * Tests of dialog view models: filling a text module's placeholders for a student, and saving and
 * reloading the chosen sort order and the report modes checked per class year. The students here
 * are built in memory and never saved, since the placeholder view model only reads their fields.
 */
using System;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    [Collection("Database")]
    public class DialogTests
    {
        /// <summary>
        /// Builds an unsaved class and student; the gender decides which form of a "[a/b]"
        /// placeholder is used.
        /// </summary>
        private static Student CreateStudent(string gender)
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = "3b";
            schoolClass.ClassYear = 3;
            var student = Student.CreateNew(schoolClass, true);
            student.LastName = "Berg";
            student.FirstName = "Jonas";
            student.Gender = gender;
            return student;
        }

        [Fact]
        public void PlaceholdersTakeTheStudentsFieldsGenderFormsAndTheChosenItem()
        {
            // "[Vorname]" takes the first name, and the slash placeholder takes its first form for
            // "m" and its second for "w". "<Mathematik,Deutsch>" becomes a List token whose items
            // are its comma-separated entries.
            var viewModel = new FillPlaceholdersViewModel("[Vorname] ist [ein Schüler/eine Schülerin], der <Mathematik,Deutsch> mag.", CreateStudent("m"));

            var choice = viewModel.PlaceholderTokens.Single(t => t.Type == PlaceholderTokenType.List);
            Assert.Equal(new[] { "Mathematik", "Deutsch" }, choice.CurrentPlaceholderItems);
            choice.CurrentPlaceholderItem = "Deutsch";
            // EvaluateManualPlaceholders puts the chosen item into the text; without a list token,
            // as in the second text below, the constructor already yields the finished text.
            viewModel.EvaluateManualPlaceholders();

            Assert.Equal("Jonas ist ein Schüler, der Deutsch mag.", viewModel.TextModuleText);
            Assert.Equal("Jonas ist eine Schülerin.", new FillPlaceholdersViewModel("[Vorname] ist [ein Schüler/eine Schülerin].", CreateStudent("w")).TextModuleText);
        }

        [Fact]
        public void CodePlaceholdersAreCompiledAndRunWithoutAskingTheUser()
        {
            // "<? ... ?>" blocks are compiled and run: 6 * 7 gives "42", and the block naming an
            // undefined identifier leaves an "<! Error: " text in its place instead of throwing.
            var viewModel = new FillPlaceholdersViewModel("Ergebnis: <? return 6 * 7; ?>, <? return undefinedName; ?>", CreateStudent("m"));

            viewModel.EvaluateManualPlaceholders();

            Assert.StartsWith("Ergebnis: 42, <! Error: ", viewModel.TextModuleText);
        }

        [Fact]
        public void SortOrderIsSavedAndLoadedAndAnEmptySelectionKeepsTheLastOne()
        {
            var sortOrder = new SortOrderViewModel();
            sortOrder.Load();
            sortOrder.SelectedSortMethod = sortOrder.AvailableSortMethods[2];
            sortOrder.Save();
            // Saving with no selection keeps the stored value, so the new view model still loads
            // the entry at index 2.
            sortOrder.SelectedSortMethod = null;
            sortOrder.Save();

            var loadedSortOrder = new SortOrderViewModel();
            loadedSortOrder.Load();
            Assert.Equal("Geschlecht, Nachname, Vorname", loadedSortOrder.SelectedSortMethod);
        }

        [Fact]
        public void CheckedReportModesAreKeptPerClassYear()
        {
            var viewModel = new CheckedReportModeManagerViewModel();
            viewModel.Load();
            // Each class year is stored on its own, and Framework.CheckedReportMode.IsEnabled
            // reads the same stored state.
            viewModel.ClassYears.Single(c => c.Object == 3).IsSelected = true;
            viewModel.ClassYears.Single(c => c.Object == 4).IsSelected = false;
            viewModel.Save();

            var loaded = new CheckedReportModeManagerViewModel();
            loaded.Load();
            Assert.True(loaded.ClassYears.Single(c => c.Object == 3).IsSelected);
            Assert.False(loaded.ClassYears.Single(c => c.Object == 4).IsSelected);
            Assert.True(Framework.CheckedReportMode.IsEnabled(3));
        }
    }
}
