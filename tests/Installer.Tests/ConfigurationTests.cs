/*
 * Checks how the installer's main view model reads its application settings from the XML file
 * beside the installer, and how it validates the target folder before installing. Every test first
 * saves a document built by Configuration, either complete or with one element broken, to
 * ConfigurationPath. It then constructs a new MainWindowViewModel, which reads that file during
 * construction.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Jalbebex.Deployment.Installer.ViewModels;
using Xunit;

namespace Jalbebex.Deployment.Installer.Tests
{
    // Each test writes the Installer.xml next to the installer's assembly, so they run one after another in this class.
    public class ConfigurationTests
    {
        /// <summary>
        /// The installer's path with its extension replaced by ".xml", so "X.exe" becomes "X.xml".
        /// </summary>
        private static readonly string ConfigurationPath = Path.ChangeExtension(MainWindowViewModel.InstallerFilePath, ".xml");

        /// <summary>
        /// A complete, valid document; tests that need a fault take a fresh copy and change one
        /// element.
        /// </summary>
        private static XDocument Configuration()
        {
            return new XDocument(new XElement("Installer", new XElement("Application",
                new XElement("Title", "TLH to Go"),
                new XElement("Version", "3.2.1"),
                new XElement("VersionMajor", "3"),
                new XElement("VersionMinor", "2"),
                new XElement("VersionBuild", "1"),
                new XElement("VersionRevision", "0"),
                new XElement("Key", "{07360b32-f7e8-4d48-88d1-419f598bd076}"),
                new XElement("Executable", "TLH to Go starten.exe"),
                new XElement("Icon", "TLH to Go.ico"))));
        }

        [Fact]
        public void LoadsApplicationFromInstallerXmlAndStartsOnWelcomePage()
        {
            Configuration().Save(ConfigurationPath);

            var viewModel = new MainWindowViewModel();

            Assert.Equal("TLH to Go", viewModel.ApplicationTitle);
            Assert.Equal("3.2.1", viewModel.ApplicationVersion);
            Assert.Equal(new[] { 3, 2, 1, 0 }, new[] { viewModel.ApplicationVersionMajor, viewModel.ApplicationVersionMinor, viewModel.ApplicationVersionBuild, viewModel.ApplicationVersionRevision });
            Assert.Equal("{07360b32-f7e8-4d48-88d1-419f598bd076}", viewModel.ApplicationKey);
            Assert.Equal("TLH to Go starten.exe", viewModel.ApplicationExecutable);
            Assert.Equal("TLH to Go.ico", viewModel.ApplicationIcon);
            // The wizard starts on the welcome page, whose next page is the target folder page,
            // and closing is allowed at this point.
            var welcome = Assert.IsType<ExtendedWelcomeViewModel>(viewModel.CurrentPage);
            Assert.IsType<TargetFolderViewModel>(welcome.NextPage);
            Assert.True(viewModel.CanClose);
        }

        [Fact]
        public void RejectsMissingElementAndEmptyKey()
        {
            var document = Configuration();
            document.Root.Element("Application").Element("Icon").Remove();
            document.Save(ConfigurationPath);
            // Without the Icon element, construction fails with a FileFormatException whose
            // message names the icon.
            var exception = Assert.Throws<FileFormatException>(() => new MainWindowViewModel());
            Assert.Contains("icon", exception.Message);

            document = Configuration();
            // A key made only of whitespace counts as missing.
            document.Root.Element("Application").Element("Key").Value = " ";
            document.Save(ConfigurationPath);
            exception = Assert.Throws<FileFormatException>(() => new MainWindowViewModel());
            Assert.Contains("key", exception.Message);
        }

        [Fact]
        public void InstallNeedsCompleteFolderPath()
        {
            Configuration().Save(ConfigurationPath);
            // The target folder page is reached through the welcome page's NextPage.
            var targetFolder = (TargetFolderViewModel)new MainWindowViewModel().CurrentPage.NextPage;

            // A portable copy starts without a folder.
            Assert.Equal(string.Empty, targetFolder.TargetFolder);
            Assert.False(targetFolder.InstallCommand.CanExecute(null));

            // Every one of these paths is refused: a relative path, one with a NUL character, one
            // with a 260-character folder name, and one with a folder name made only of spaces.
            foreach (var path in new[] { Path.Combine("Jalbebex", "TLH to Go"), Path.Combine(Path.GetTempPath(), "TLH\0to Go"),
                Path.Combine(Path.GetTempPath(), new string('x', 260)), Path.Combine(Path.GetTempPath(), "  ", "TLH to Go") })
            {
                targetFolder.TargetFolder = path;
                // The path is passed as the assertion message, so a failure shows which path was
                // wrongly accepted.
                Assert.False(targetFolder.InstallCommand.CanExecute(null), path);
            }

            // An absolute path whose folder names are all valid enables Install.
            targetFolder.TargetFolder = Path.Combine(Path.GetTempPath(), "Jalbebex", "TLH to Go");
            Assert.True(targetFolder.InstallCommand.CanExecute(null));
        }
    }
}
