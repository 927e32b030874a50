/*
 * Root view model of the installer: it reads the application settings from an XML file beside the
 * installer, builds the wizard pages and tracks which one is current. The constructor links the
 * welcome, target-folder, progress and finish pages through NextPage, while the exit page stands
 * apart and is reached only through Close, which records the page it came from. CanClose,
 * IsProgressing and HasFinished are derived from the type of the current page, so assigning
 * CurrentPage is the only state change needed to move through the wizard. Uninstall reverses an
 * installation using the registry entry and files the target-folder page writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using Jalbebex.Deployment.Installer.Exceptions;
using Jalbebex.Deployment.Installer.Framework;

namespace Jalbebex.Deployment.Installer.ViewModels
{
    public sealed class MainWindowViewModel : ViewModel
    {
        private readonly PageViewModel exitViewModel;
        private readonly TargetFolderViewModel targetFolderViewModel;
        private PageViewModel currentPage;
        private bool isInstallation;

        public MainWindowViewModel()
        {
            // Must run first, because the pages read ApplicationTitle and ApplicationKey through
            // this object, for example when the default target folder is computed; a missing
            // setting throws here and construction fails.
            LoadConfiguration();

            var welcomeViewModel = new ExtendedWelcomeViewModel(this);
            targetFolderViewModel = new TargetFolderViewModel(this);
            var progressViewModel = new ProgressViewModel(this);
            var finishViewModel = new FinishViewModel(this);

            // Only NextPage links are set, so no page in this chain gets a PreviousPage and their
            // back commands stay disabled.
            welcomeViewModel.NextPage = targetFolderViewModel;
            targetFolderViewModel.NextPage = progressViewModel;
            progressViewModel.NextPage = finishViewModel;

            // Kept outside the chain; Close sets its PreviousPage each time it is shown.
            exitViewModel = new ExitViewModel(this);

            CurrentPage = welcomeViewModel;
        }

        /// <summary>
        /// Set only by LoadConfiguration from the Application element; the private setters keep
        /// them fixed afterwards.
        /// </summary>
        public string ApplicationTitle { get; private set; }
        public string ApplicationVersion { get; private set; }
        public int ApplicationVersionMajor { get; private set; }
        public int ApplicationVersionMinor { get; private set; }
        public int ApplicationVersionBuild { get; private set; }
        public int ApplicationVersionRevision { get; private set; }
        public string ApplicationKey { get; private set; }
        public string ApplicationExecutable { get; private set; }
        public string ApplicationIcon { get; private set; }

        // The installer's own file: the executable when published as a single file (its assembly has no location then).
        public static string InstallerFilePath
        {
            get
            {
                var location = Assembly.GetExecutingAssembly().Location;
                return string.IsNullOrEmpty(location) ? Environment.ProcessPath : location;
            }
        }

        public PageViewModel CurrentPage
        {
            get { return currentPage; }
            set
            {
                if (currentPage != value)
                {
                    currentPage = value;
                    RaisePropertyChanged("CurrentPage");
                }
            }
        }

        /// <summary>
        /// False only when the progress page is current and is neither a FinishViewModel nor an
        /// ExistsViewModel, so closing is blocked while the install task runs.
        /// </summary>
        public bool CanClose
        {
            get { return HasFinished || CurrentPage is ExistsViewModel || !IsProgressing; }
        }

        public bool IsProgressing
        {
            get { return CurrentPage is ProgressViewModel; }
        }

        public bool HasFinished
        {
            get { return CurrentPage is FinishViewModel; }
        }

        /// <summary>
        /// True selects a full installation with installer copy, uninstall registry entry and
        /// desktop shortcut; false copies the files into a folder and adds a Data subfolder. The
        /// target-folder page reads and writes this value.
        /// </summary>
        public bool IsInstallation
        {
            get { return isInstallation; }
            set
            {
                if (isInstallation != value)
                {
                    isInstallation = value;
                    RaisePropertyChanged("IsInstallation");
                }
            }
        }

        public void Close()
        {
            // Recording the current page lets the exit page's back command return the user to
            // where they were.
            exitViewModel.PreviousPage = CurrentPage;
            CurrentPage = exitViewModel;
        }

        public string GetTargetFolder()
        {
            return targetFolderViewModel.TargetFolder;
        }

        public void Uninstall()
        {
            if (MessageBox.Show("Möchten Sie die Anwendung deinstallieren?", "Jalbebex Installer", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                const string registryKeyTemplate = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}";
                // ApplicationKey MyApp gives
                // SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MyApp, opened in the same
                // 32-bit view the install writes to.
                string registryKeyPath = string.Format(registryKeyTemplate, ApplicationKey);

                using (var lmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var registryKey = lmKey.OpenSubKey(registryKeyPath))
                {
                    if (registryKey == null)
                        throw new InvalidStateException("Could not open registry key.");

                    var installLocation = (string)registryKey.GetValue("InstallLocation");
                    if (installLocation == null)
                    {
                        MessageBox.Show("Die Deinstallation der Anwendung ist fehlgeschlagen.\n\nDas Installationsverzeichnis konnte nicht ermittelt werden.", "Jalbebex Installer", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The all-users desktop is checked first and the current user's only if
                    // nothing was found there, so at most one shortcut is removed.
                    var shortcutFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), ApplicationTitle + ".lnk");
                    if (File.Exists(shortcutFilePath))
                        File.Delete(shortcutFilePath);
                    else
                    {
                        shortcutFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), ApplicationTitle + ".lnk");
                        if (File.Exists(shortcutFilePath))
                            File.Delete(shortcutFilePath);
                    }

                    // Files are deleted only if the folder exists and its path ends with the
                    // application title, such as ...\Jalbebex\Demo for title Demo; otherwise only
                    // the registry entry and the batch file's targets are removed.
                    if (Directory.Exists(installLocation) && installLocation.EndsWith(ApplicationTitle))
                    {
                        // Every subdirectory goes, but at the top level only the three named files
                        // are removed here; other top-level files, including the running
                        // installer, stay.
                        foreach (var subDirectory in Directory.GetDirectories(installLocation))
                            ForceDelete(new DirectoryInfo(subDirectory));

                        var configFilePath = Path.Combine(installLocation, @"TLH to Go starten.exe.config");
                        if (File.Exists(configFilePath))
                            ForceDelete(new FileInfo(configFilePath));

                        var pdbFilePath = Path.Combine(installLocation, @"TLH to Go starten.pdb");
                        if (File.Exists(pdbFilePath))
                            ForceDelete(new FileInfo(pdbFilePath));

                        var executableFilePath = Path.Combine(installLocation, @"TLH to Go starten.exe");
                        if (File.Exists(executableFilePath))
                            ForceDelete(new FileInfo(executableFilePath));
                    }

                    // Removing the key means CheckPreviousVersion no longer finds this
                    // installation.
                    lmKey.DeleteSubKeyTree(registryKeyPath);

                    // The batch retries deleting the installer while this process still holds its
                    // executable open, then deletes the XML file, itself and the folder; rd
                    // without /s removes the folder only once it is empty.
                    var cmdFilePath = Path.Combine(installLocation, "RemoveInstaller.bat");
                    var contents = string.Format(":Repeat\r\ndel \"{0}\"\r\nif exist \"{0}\" goto Repeat\r\ndel \"{1}\"\r\ndel \"{2}\"\r\nrd \"{3}\"", InstallerFilePath,
                        Path.ChangeExtension(InstallerFilePath, ".xml"), cmdFilePath, installLocation);
                    // Written in code page 858, the encoding FakeAsciiEncoding also uses.
                    File.WriteAllText(cmdFilePath, contents, Encoding.GetEncoding(858));
                    using (var process = new Process())
                    {
                        process.StartInfo.FileName = cmdFilePath;
                        // Launched through the shell so the .bat file runs by its file
                        // association, with its window hidden.
                        process.StartInfo.UseShellExecute = true;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        process.Start();
                    }

                    MessageBox.Show("Die Deinstallation der Anwendung ist abgeschlossen.", "Jalbebex Installer", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Deletes depth-first, children before their directory, because a non-empty directory
        /// cannot be deleted this way; attributes are reset to Normal first so read-only entries do
        /// not block Delete.
        /// </summary>
        private static void ForceDelete(FileSystemInfo fileSystemInfo)
        {
            var directoryInfo = fileSystemInfo as DirectoryInfo;
            if (directoryInfo != null)
            {
                foreach (FileSystemInfo childFileSystemInfo in directoryInfo.GetFileSystemInfos())
                    ForceDelete(childFileSystemInfo);
            }
            fileSystemInfo.Attributes = FileAttributes.Normal;
            fileSystemInfo.Delete();
        }

        private void LoadConfiguration()
        {
            // The settings file shares the installer's base name, so C:\Setup\Setup.exe reads
            // C:\Setup\Setup.xml; the installed copy is named Installer.exe and therefore reads
            // Installer.xml.
            var path = Path.ChangeExtension(InstallerFilePath, ".xml");
            var document = XDocument.Load(path);
            var root = document.Root;
            // Every element below is required; a missing one throws FileFormatException and aborts
            // construction.
            if (root == null)
                throw new FileFormatException("Root element is missing in 'Installer.xml'.");

            var applicationElement = root.Element("Application");
            if (applicationElement == null)
                throw new FileFormatException("Element 'Application' is missing in the root element of 'Installer.xml'.");

            var titleElement = applicationElement.Element("Title");
            if (titleElement == null)
                throw new FileFormatException("No application title specified in 'Installer.xml'.");
            ApplicationTitle = titleElement.Value;

            var versionElement = applicationElement.Element("Version");
            if (versionElement == null)
                throw new FileFormatException("No application version specified in 'Installer.xml'.");
            ApplicationVersion = versionElement.Value;

            var versionMajorElement = applicationElement.Element("VersionMajor");
            if (versionMajorElement == null)
                throw new FileFormatException("No application major version specified in 'Installer.xml'.");
            // int.Parse throws FormatException for text such as 1.0, so each version part must be
            // a plain integer.
            ApplicationVersionMajor = int.Parse(versionMajorElement.Value);

            var versionMinorElement = applicationElement.Element("VersionMinor");
            if (versionMinorElement == null)
                throw new FileFormatException("No application minor version specified in 'Installer.xml'.");
            ApplicationVersionMinor = int.Parse(versionMinorElement.Value);

            var versionBuildElement = applicationElement.Element("VersionBuild");
            if (versionBuildElement == null)
                throw new FileFormatException("No application build version specified in 'Installer.xml'.");
            ApplicationVersionBuild = int.Parse(versionBuildElement.Value);

            var versionRevisionElement = applicationElement.Element("VersionRevision");
            if (versionRevisionElement == null)
                throw new FileFormatException("No application revision version specified in 'Installer.xml'.");
            ApplicationVersionRevision = int.Parse(versionRevisionElement.Value);

            var keyElement = applicationElement.Element("Key");
            // Only the key also rejects empty or whitespace text; an empty key would make the
            // registry path name the Uninstall key itself.
            if (keyElement == null || string.IsNullOrWhiteSpace(keyElement.Value))
                throw new FileFormatException("No application key specified in 'Installer.xml'.");
            ApplicationKey = keyElement.Value;

            var executableElement = applicationElement.Element("Executable");
            if (executableElement == null)
                throw new FileFormatException("No application executable specified in 'Installer.xml'.");
            ApplicationExecutable = executableElement.Value;

            var iconElement = applicationElement.Element("Icon");
            if (iconElement == null)
                throw new FileFormatException("No application icon specified in 'Installer.xml'.");
            ApplicationIcon = iconElement.Value;
        }
    }
}
