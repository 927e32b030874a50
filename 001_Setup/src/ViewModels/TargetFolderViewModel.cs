/*
 * Drives the target-folder page and the installation itself. The folder defaults to an earlier
 * installation's location or a folder under the 32-bit Program Files, and the user may choose
 * another unless a previous version is registered. InstallCommand first moves the wizard to the
 * progress page, then a task extracts the zip archive beside the installer into the folder and, in
 * installation mode, also copies the installer, writes the uninstall registry entry and creates a
 * desktop shortcut. When the task ends, it moves to the next page on the UI thread, or rethrows
 * its exception there if it failed. IsInstallation is stored on MainWindowViewModel and selects
 * between these modes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using Jalbebex.Deployment.Installer.Compression;
using Jalbebex.Deployment.Installer.Exceptions;
using Jalbebex.Deployment.Installer.Framework;

namespace Jalbebex.Deployment.Installer.ViewModels
{
    public sealed partial class TargetFolderViewModel : PageViewModel
    {
        /// <summary>
        /// Suffix on zip entry names marking files extracted only when UseRoaming is true; it is
        /// stripped from the written file name.
        /// </summary>
        const string UseRoamingTag = "[UseRoaming]";

        /// <summary>
        /// Null until HasPreviousVersion is first read, then holds the registry result for the rest
        /// of the session.
        /// </summary>
        private bool? hasPreviousVersion;
        /// <summary>
        /// False by default, so tagged entries are skipped unless the user turns this on.
        /// </summary>
        bool useRoaming;
        private string targetFolder;
        private ICommand chooseTargetFolderCommand;
        private ICommand installCommand;

        public TargetFolderViewModel(MainWindowViewModel mainWindowViewModel)
            : base(mainWindowViewModel)
        {
        }

        public string TargetFolder
        {
            get
            {
                // The default is computed on first read, using IsInstallation as it is at that
                // moment; a later change of mode does not recompute it.
                if (targetFolder == null)
                    SetDefaultTargetFolder();

                return targetFolder;
            }
            set
            {
                if (targetFolder != value)
                {
                    targetFolder = value;
                    RaisePropertyChanged("TargetFolder");
                }
            }
        }

        /// <summary>
        /// Stored on MainWindowViewModel so other pages see the same mode; this wrapper raises its
        /// own notification for bindings on this page.
        /// </summary>
        public bool IsInstallation
        {
            get
            {
                return MainWindowViewModel.IsInstallation;
            }
            set
            {
                if (MainWindowViewModel.IsInstallation != value)
                {
                    MainWindowViewModel.IsInstallation = value;
                    RaisePropertyChanged("IsInstallation");
                }
            }
        }

        public bool HasPreviousVersion
        {
            get
            {
                // The registry is queried only once, so an entry created later in the session is
                // not seen.
                if (!hasPreviousVersion.HasValue)
                {
                    hasPreviousVersion = CheckPreviousVersion();
                    RaisePropertyChanged("HasPreviousVersion");
                }

                // Outside installation mode this is always false, whatever the registry holds.
                return hasPreviousVersion.HasValue && hasPreviousVersion.Value && IsInstallation;
            }
        }

        public bool UseRoaming
        {
            get
            {
                return useRoaming;
            }

            set
            {
                if (useRoaming != value)
                {
                    useRoaming = value;
                    RaisePropertyChanged("UseRoaming");
                }
            }
        }

        public ICommand ChooseTargetFolderCommand
        {
            get
            {
                return chooseTargetFolderCommand ?? (chooseTargetFolderCommand = new RelayCommand(ChooseTargetFolder, CanChooseTargetFolder));
            }
        }

        public ICommand InstallCommand
        {
            get
            {
                return installCommand ?? (installCommand = new RelayCommand(Install, CanInstall));
            }
        }

        /// <summary>
        /// Next also requires a valid target folder, on top of a linked next page.
        /// </summary>
        protected override bool CanGotoNextPage(object parameter)
        {
            return base.CanGotoNextPage(parameter) && IsValidPath(TargetFolder);
        }

        private static void CreateShortcut(string shortcutPath, string targetPath, string iconPath)
        {
            // Creates the COM object with this CLSID and calls it late-bound through dynamic;
            // nothing is written to disk until Save.
            var wshShellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
            dynamic wshShell = Activator.CreateInstance(wshShellType);
            var shortcut = wshShell.CreateShortcut(shortcutPath);

            shortcut.TargetPath = targetPath;
            if (iconPath != null)
                shortcut.IconLocation = iconPath;
            shortcut.Save();
        }

        private static string GetProgramFiles()
        {
            string programFiles;
            // A 64-bit process, or a 32-bit process that sees PROCESSOR_ARCHITEW6432 under WOW64,
            // uses the x86 Program Files folder; only on 32-bit Windows is ProgramFiles used,
            // matching the 32-bit registry view used for the uninstall entry.
            if (IntPtr.Size == 8 || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
                programFiles = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            else
                programFiles = Environment.GetEnvironmentVariable("ProgramFiles");

            if (programFiles == null)
                throw new InvalidStateException("Could not determine default folder for program files.");
            return programFiles;
        }

        private bool CheckPreviousVersion()
        {
            const string registryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            // Uses the same 32-bit registry view that Install writes to and Uninstall reads.
            using (var registryLocalMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                var subKey = registryLocalMachineKey.OpenSubKey(registryKey + MainWindowViewModel.ApplicationKey);
                return subKey != null;
            }
        }

        private void SetDefaultTargetFolder()
        {
            if (IsInstallation)
            {
                var programFilesFolder = GetProgramFiles();
                // With ProgramFiles(x86) at C:\Program Files (x86) and title Demo, the default is
                // C:\Program Files (x86)\Jalbebex\Demo.
                var applicationFolderName = Path.Combine("Jalbebex", ApplicationTitle);
                if (HasPreviousVersion)
                {
                    const string registryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
                    using (var registryLocalMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    {
                        var subKey = registryLocalMachineKey.OpenSubKey(registryKey + MainWindowViewModel.ApplicationKey);
                        if (subKey != null)
                            TargetFolder = (string)subKey.GetValue("InstallLocation") ?? Path.Combine(programFilesFolder, applicationFolderName);
                    }
                }
                else
                    TargetFolder = Path.Combine(programFilesFolder, applicationFolderName);
            }
            else
                TargetFolder = string.Empty;
        }

        private void ChooseTargetFolder(object parameter)
        {
            var folderBrowserDialog = new FolderBrowserDialog { Description = "Zielordner auswählen", ShowNewFolderButton = true };
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // The application title is always appended: choosing D:\Tools yields
                // D:\Tools\Demo.
                var path = Path.Combine(folderBrowserDialog.SelectedPath, ApplicationTitle);
                // An existing non-empty folder is refused only outside installation mode; an
                // installation may overwrite its contents.
                if (Directory.Exists(path) && Directory.GetFileSystemEntries(path).Length > 0 && !MainWindowViewModel.IsInstallation)
                {
                    System.Windows.MessageBox.Show(ApplicationTitle + " ist in dem gewählten Ordner bereits vorhanden, bitte wählen Sie einen anderen Ordner aus.", "Jalbebex Installer", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else
                    TargetFolder = path;
            }
        }

        private bool CanChooseTargetFolder(object parameter)
        {
            // With a previous version installed, the folder stays at that version's location.
            return !HasPreviousVersion;
        }

        private void Install(object parameter)
        {
            // Created but not started; the page change and fault handler are set up first.
            var task = new Task(() =>
            {
                if (!Directory.Exists(TargetFolder))
                    Directory.CreateDirectory(TargetFolder);
                // Outside installation mode a Data subfolder is created as well.
                if (!IsInstallation)
                    Directory.CreateDirectory(Path.Combine(TargetFolder, "Data"));

                var installerFilePath = MainWindowViewModel.InstallerFilePath;
                if (Path.GetDirectoryName(installerFilePath) == null)
                    throw new InvalidStateException("Das Verzeichnis des Installationsprogramms konnte nicht ermittelt werden.");

                if (IsInstallation)
                {
                    var installerConfigFilePath = Path.ChangeExtension(installerFilePath, ".xml");
                    // Copied as Installer.exe and Installer.xml, replacing earlier copies; the
                    // UninstallString below points at this Installer.exe, which reads the
                    // Installer.xml beside it.
                    File.Copy(installerFilePath, Path.Combine(TargetFolder, "Installer.exe"), true);
                    File.Copy(installerConfigFilePath, Path.Combine(TargetFolder, "Installer.xml"), true);
                }

                // The archive sits beside the running installer with the same base name, so
                // Setup.exe extracts Setup.zip.
                using (var archive = ZipArchive.OpenOnFile(Path.ChangeExtension(installerFilePath, ".zip"), FileMode.Open, FileAccess.Read, FileShare.Read, false))
                {
                    // One 4096-byte buffer is reused for every entry.
                    var buffer = new byte[4096];
                    // Untagged entries are written before tagged ones, so with UseRoaming on,
                    // config.xml[UseRoaming] overwrites config.xml at the same path; ToArray fixes
                    // the list before extraction starts.
                    foreach (var zipFile in archive.Files.Where(z => !z.Name.EndsWith(UseRoamingTag)).Concat(archive.Files.Where(z => z.Name.EndsWith(UseRoamingTag))).ToArray())
                    {
                        var fileName = zipFile.Name;
                        if (fileName != null)
                        {
                            if (fileName.StartsWith("/"))
                            {
                                // IndexOf finds the leading slash at index 0, so only that
                                // character is dropped: /bin/app.dll becomes bin/app.dll, then
                                // bin\app.dll.
                                var index = fileName.IndexOf("/", StringComparison.Ordinal);
                                fileName = fileName.Substring(index + 1);
                            }
                            fileName = fileName.Replace("/", @"\");

                            if (fileName.EndsWith(UseRoamingTag))
                            {
                                if (!UseRoaming)
                                    continue;
                                // Replace removes the tag anywhere in the name, not only at the
                                // end.
                                fileName = fileName.Replace(UseRoamingTag, string.Empty);
                            }

                            var filePath = Path.Combine(TargetFolder, fileName);
                            var targetDirectory = Path.GetDirectoryName(filePath);
                            var targetFileName = Path.GetFileName(filePath);
                            if (targetDirectory == null)
                                throw new InvalidStateException("Directory must not be null.");
                            if (!Directory.Exists(targetDirectory))
                                Directory.CreateDirectory(targetDirectory);
                            // Directory entries such as Data/ end in a separator and yield no file
                            // name, so only their folder is created.
                            if (!string.IsNullOrWhiteSpace(targetFileName))
                            {
                                var hidden = false;
                                var targetFileInfo = new FileInfo(filePath);
                                // File.Create fails on an existing hidden file, so Hidden is
                                // cleared first and restored after writing.
                                if (targetFileInfo.Exists && targetFileInfo.Attributes.HasFlag(FileAttributes.Hidden))
                                {
                                    targetFileInfo.Attributes &= ~FileAttributes.Hidden;
                                    hidden = true;
                                }

                                using (var input = zipFile.GetStream(FileMode.Open, FileAccess.Read))
                                using (var output = File.Create(filePath, 4096))
                                {
                                    int count;
                                    // Copies until Read returns 0; File.Create has already
                                    // truncated any existing file.
                                    while ((count = input.Read(buffer, 0, 4096)) > 0)
                                        output.Write(buffer, 0, count);
                                }

                                if (hidden)
                                {
                                    // Refresh reloads the attributes cached by FileInfo before
                                    // Hidden is added back.
                                    targetFileInfo.Refresh();
                                    targetFileInfo.Attributes |= FileAttributes.Hidden;
                                }
                            }
                        }
                    }
                }

                // Opened in both modes but used only in installation mode.
                var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

                if (IsInstallation)
                {
                    const string registryKeyTemplate = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}";
                    string registryPath = string.Format(registryKeyTemplate, MainWindowViewModel.ApplicationKey);

                    // CreateSubKey also opens an existing entry, so a reinstall overwrites its
                    // values, including the version.
                    var productRegistryKey = registryKey.CreateSubKey(registryPath);
                    if (productRegistryKey == null)
                        throw new InvalidStateException("Could not create registry key.");

                    const string uninstallArguments = "/u";
                    // Quoted because the folder may contain spaces: C:\Apps\My Demo gives
                    // "C:\Apps\My Demo\Installer.exe" /u.
                    var uninstallString = @"""" + Path.Combine(TargetFolder, "Installer.exe") + @""" " + uninstallArguments;

                    productRegistryKey.SetValue("Publisher", "Beispielverlag");
                    productRegistryKey.SetValue("DisplayName", MainWindowViewModel.ApplicationTitle);
                    productRegistryKey.SetValue("DisplayIcon", Path.Combine(TargetFolder, MainWindowViewModel.ApplicationIcon));
                    productRegistryKey.SetValue("InstallLocation", TargetFolder);
                    productRegistryKey.SetValue("UninstallString", uninstallString);
                    productRegistryKey.SetValue("NoModify", 1, RegistryValueKind.DWord);
                    productRegistryKey.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                    productRegistryKey.SetValue("HelpLink", "http://www.vendor.example");
                    productRegistryKey.SetValue("HelpTelephone", "01234-567890 (nicht in den Ferien)");
                    productRegistryKey.SetValue("DisplayVersion", MainWindowViewModel.ApplicationVersion);
                    productRegistryKey.SetValue("VersionMajor", MainWindowViewModel.ApplicationVersionMajor, RegistryValueKind.DWord);
                    productRegistryKey.SetValue("VersionMinor", MainWindowViewModel.ApplicationVersionMinor, RegistryValueKind.DWord);
                    productRegistryKey.SetValue("VersionBuild", MainWindowViewModel.ApplicationVersionBuild, RegistryValueKind.DWord);
                    productRegistryKey.SetValue("VersionRevision", MainWindowViewModel.ApplicationVersionRevision, RegistryValueKind.DWord);
                    // yyMMdd gives six digits: a two-digit year, then month, then day.
                    productRegistryKey.SetValue("InstallDate", DateTime.Today.ToString("yyMMdd"));
                    productRegistryKey.Close();

                    var shortcutFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), MainWindowViewModel.ApplicationTitle + ".lnk");
                    // An existing shortcut is left as it is, even if it points elsewhere.
                    if (!File.Exists(shortcutFilePath))
                    {
                        CreateShortcut(shortcutFilePath, Path.Combine(TargetFolder, MainWindowViewModel.ApplicationExecutable),
                            Path.Combine(TargetFolder, MainWindowViewModel.ApplicationIcon));
                    }
                }

                registryKey.Close();

                // Marshalled to the UI thread because changing CurrentPage raises change
                // notifications; it uses the page current at that moment, the progress page set
                // before the task started, whose next page is the finish page.
                System.Windows.Application.Current.Dispatcher.Invoke(() => MainWindowViewModel.CurrentPage.GotoNextPageCommand.Execute(parameter));
            });

            // Switches to the progress page before the task starts, so CanClose is already false
            // while it runs.
            GotoNextPageCommand.Execute(parameter);
            // On failure the inner exception is rethrown on the UI thread's dispatcher with its
            // original stack trace, and the final page change never happens.
            task.ContinueWith(t => System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => ExceptionDispatchInfo.Throw(t.Exception.InnerException))), TaskContinuationOptions.OnlyOnFaulted);
            task.Start();
        }

        private bool CanInstall(object parameter)
        {
            // The same path check as Next, without requiring a linked next page.
            return IsValidPath(TargetFolder);
        }
    }

    /// <summary>
    /// A page with no behaviour beyond the navigation inherited from PageViewModel.
    /// </summary>
    public class WelcomeViewModel : PageViewModel
    {
        public WelcomeViewModel(MainWindowViewModel mainWindowViewModel)
            : base(mainWindowViewModel)
        {
        }
    }
}
