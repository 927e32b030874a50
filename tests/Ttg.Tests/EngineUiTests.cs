/*
 * Tests of the UI engine through its view models and helpers. They cover validation and
 * confirmation dialogs, commands, view-model settings kept in AppConfig, workspace switching, help
 * markup turned into FlowDocument XAML, static data files and error reports. The nested
 * OptionsViewModel and Workspace classes open up ViewModelBase and WorkspaceViewModel members for
 * the tests. These tests are outside the "Database" collection, so no fixture runs for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Help;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    /// <summary>
    /// The UI engine as the view models use it, without WPF types.
    /// </summary>
    public class EngineUiTests
    {
        /// <summary>
        /// The namespace of the elements that HelpFile.GetXamlCode produces; element lookups must
        /// be qualified with it.
        /// </summary>
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        public EngineUiTests()
        {
            // Creates the Data folder under Folder.Root as DatabaseFixture does, since these tests
            // run without the fixture.
            Directory.CreateDirectory(Path.Combine(Folder.Root, "Data"));
        }

        /// <summary>
        /// Executed counts runs of ApplyCommand, and IsEnabled is read each time CanExecute is
        /// asked; Width goes through LoadValue and SaveValue under the key
        /// "OptionsViewModel.Width".
        /// </summary>
        private sealed class OptionsViewModel : ViewModelBase
        {
            public int Executed;

            public bool IsEnabled;

            public ICommand ApplyCommand => CreateOrGetCommand(p => Executed++, p => IsEnabled);

            public double? Width
            {
                get { return (double?)LoadValue("Width"); }
                set { SaveValue("Width", value); }
            }
        }

        /// <summary>
        /// Makes the protected SwitchWorkspace callable and allows closing at any time.
        /// </summary>
        private sealed class Workspace : WorkspaceViewModel
        {
            public override bool CanClose => true;

            public void Open(WorkspaceViewModel workspace) => SwitchWorkspace(workspace);
        }

        [Fact]
        public void ProtectionAsksForOkAndReportsEachChange()
        {
            var viewModel = new ProtectionViewModel("Klassen löschen", "Alle Daten gehen verloren.");
            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Only "OK" allows closing, and the text is upper-cased, so "ok" is stored as "OK";
            // the two assignments raise three notifications in exactly this order.
            viewModel.ConfirmationText = "nein";
            Assert.False(viewModel.CanClose);

            viewModel.ConfirmationText = "ok";
            Assert.Equal("OK", viewModel.ConfirmationText);
            Assert.True(viewModel.CanClose);
            Assert.Equal(new[] {"ConfirmationText", "CanClose", "ConfirmationText"}, changed);
        }

        [Fact]
        public void ValidationOfTheViewModelBlocksItsDialog()
        {
            var inputBox = new InputBoxViewModel("Vorlage umbenennen", "Neue Bezeichnung");
            // The indexer and Error both report the empty input; once the input is valid they
            // return null, not the empty string the data models use.
            Assert.Equal("Die Eingabe darf nicht leer sein.", inputBox["InputText"]);
            Assert.Equal("Die Eingabe darf nicht leer sein.", inputBox.Error);
            inputBox.InputText = "Zeugnis";
            Assert.Null(inputBox["InputText"]);
            Assert.Null(inputBox.Error);

            var listBox = new ListBoxViewModel<string>("Zielklasse", "Klassen", new[] {"3a", "4b"});
            // The list box stays invalid until an entry is selected.
            Assert.Equal("Ein Eintrag muss ausgewählt werden.", listBox.Error);
            listBox.SelectedEntry = "4b";
            Assert.Null(listBox.Error);
        }

        [Fact]
        public void ProceedNeedsAValidMailAddress()
        {
            var viewModel = new ErrorHelpInfoViewModel {HelpMail = "lehrer@schule"};
            // The first address, with nothing after the host name, keeps CanProceed false.
            Assert.False(viewModel.CanProceed);
            viewModel.HelpMail = "lehrer@schule.example";
            Assert.True(viewModel.CanProceed);
        }

        [Fact]
        public void CommandsAreCreatedOnceAndFollowTheirCondition()
        {
            var viewModel = new OptionsViewModel();
            // CreateOrGetCommand caches the command per view model, so a second get returns the
            // same instance.
            var command = viewModel.ApplyCommand;
            Assert.Same(command, viewModel.ApplyCommand);

            Assert.False(command.CanExecute(null));
            viewModel.IsEnabled = true;
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.Equal(1, viewModel.Executed);
        }

        [Fact]
        public void SettingsOfAViewModelAreKeptUnderItsTypeName()
        {
            var viewModel = new OptionsViewModel {Width = 640.0};
            // Setting Width writes to AppConfig at once, keyed by type name and property, so a
            // second instance reads the same value; null removes the key.
            Assert.Equal(640.0, AppConfig.GetValue("OptionsViewModel.Width"));
            Assert.Equal(640.0, new OptionsViewModel().Width);

            viewModel.Width = null;
            Assert.Null(AppConfig.GetValue("OptionsViewModel.Width"));
        }

        [Fact]
        public void WorkspaceAsksToSwitchAndToClose()
        {
            var workspace = new Workspace();
            var target = new Workspace();
            SwitchWorkspaceEventArgs switched = null;
            bool? closed = null;
            workspace.RequestSwitchWorkspace += (s, e) => switched = e;
            // RequestClose passes a nullable Result, and null counts as false here, so closed ends
            // as false while Close itself returns true.
            workspace.RequestClose += (s, e) => closed = e.Result ?? false;

            workspace.Open(target);
            Assert.Same(target, switched.ViewModel);

            Assert.True(workspace.Close());
            Assert.False(closed);
        }

        [Fact]
        public void HelpMarkupBecomesAFlowDocument()
        {
            // "[T ...]" gives a title paragraph, "[@003 ...]" a hyperlink to "003", "[B ...]" a
            // bold span, "[[x]]" the literal "[x]" and "[L]" a line paragraph; blank lines
            // separate the three paragraphs.
            var xaml = HelpFile.GetXamlCode("[T Klassen]\r\n\r\nSiehe [@003 Schüler] und [B fett], Zeichen [[x]].\r\n\r\n[L]");
            var paragraphs = XDocument.Parse(xaml).Root.Elements(Xaml + "Paragraph").ToList();

            Assert.Equal("{StaticResource HelpTitle}", (string)paragraphs[0].Attribute("Style"));
            Assert.Equal("Klassen", paragraphs[0].Value);
            var link = paragraphs[1].Element(Xaml + "Hyperlink");
            Assert.Equal("003", (string)link.Attribute("NavigateUri"));
            Assert.Equal("Schüler", link.Value);
            Assert.Equal("fett", paragraphs[1].Elements(Xaml + "Span").Single(s => (string)s.Attribute("Style") == "{StaticResource HelpBold}").Value);
            Assert.EndsWith("Zeichen [x].", paragraphs[1].Value);
            Assert.Equal("{StaticResource HelpLine}", (string)paragraphs[2].Attribute("Style"));
        }

        /// <summary>
        /// Each help id needs a ".Help.txt" file in the Help folder beside the test binaries, and
        /// its first element must carry the title style.
        /// </summary>
        [Theory]
        [InlineData("001"), InlineData("002"), InlineData("003"), InlineData("004"), InlineData("008"), InlineData("009")]
        [InlineData("00A"), InlineData("00B"), InlineData("00C"), InlineData("00D"), InlineData("00E"), InlineData("010")]
        [InlineData("032"), InlineData("037"), InlineData("038"), InlineData("04A"), InlineData("057"), InlineData("058")]
        public void EachScreenHasAHelpText(string helpId)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Help", helpId + ".Help.txt");
            var document = XDocument.Parse(HelpFile.GetXamlCode(File.ReadAllText(path)));
            Assert.Equal("{StaticResource HelpTitle}", (string)document.Root.Elements().First().Attribute("Style"));
        }

        [Fact]
        public void StaticDataIsCopiedFromThePackage()
        {
            var target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Placeholders.lst");

            // CopyFile writes into a folder that did not exist before; TryCopyFile returns false
            // for a missing source instead of throwing.
            MainData.CopyFile("Placeholders.lst", target);
            Assert.Contains("[Vorname]", File.ReadAllLines(target));
            Assert.Contains("Placeholders.lst", MainData.GetFileList(string.Empty, ".lst", true));
            Assert.False(MainData.TryCopyFile("Fehlt.lst", target, true));

            Directory.Delete(Path.GetDirectoryName(target), true);
        }

        [Fact]
        public async System.Threading.Tasks.Task ErrorReportIsWrittenToTheDataFolder()
        {
            var folder = Path.Combine(Folder.DynamicData, "ErrorReports");
            // Reports from earlier runs may already exist, so the count is taken before sending,
            // and the newest file is the one checked.
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;

            await ErrorReport.SendAsync(new InvalidOperationException("Vorlage fehlt"));

            var report = Directory.GetFiles(folder).OrderBy(File.GetLastWriteTimeUtc).Last();
            Assert.Equal(before + 1, Directory.GetFiles(folder).Length);
            Assert.Contains("Vorlage fehlt", File.ReadAllText(report));
        }
    }
}
