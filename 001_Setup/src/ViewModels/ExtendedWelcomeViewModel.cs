/*
 * Welcome page that offers a choice between copying and installing, stored as
 * MainWindowViewModel.IsInstallation through Mode. Choosing install also reads the existing
 * uninstall entry from the 32-bit registry view. When the version recorded there is equal to or
 * newer than this installer's version, the next page is swapped for ExistsViewModel before
 * navigating.
 */
using Jalbebex.Deployment.Installer.Framework;
using System;
using System.Windows.Input;
using Microsoft.Win32;

namespace Jalbebex.Deployment.Installer.ViewModels
{
    public sealed class ExtendedWelcomeViewModel : WelcomeViewModel
    {
        public ExtendedWelcomeViewModel(MainWindowViewModel mainWindowViewModel) : base(mainWindowViewModel)
        {
        }

        #region Properties

        public InstallerMode? Mode
        {
            // Never yields null; any value other than Install, null included, is stored as copy
            // mode.
            get => MainWindowViewModel.IsInstallation ? InstallerMode.Install : InstallerMode.Copy;
            set
            {
                bool isInstallation = value == InstallerMode.Install;

                if (MainWindowViewModel.IsInstallation != isInstallation)
                {
                    MainWindowViewModel.IsInstallation = isInstallation;
                    // Notification fires only on a real change, so picking the same mode again
                    // raises nothing.
                    RaisePropertyChanged(nameof(Mode));
                }
            }
        }
        #endregion

        #region Command

        private ICommand chooseCopyCommand;
        public ICommand ChooseCopyCommand
        {
            get
            {
                return chooseCopyCommand ?? (chooseCopyCommand = new RelayCommand(ChooseCopy));
            }
        }

        private ICommand chooseInstallCommand;
        public ICommand ChooseInstallCommand
        {
            get
            {
                return chooseInstallCommand ?? (chooseInstallCommand = new RelayCommand(ChooseInstall));
            }
        }
        #endregion

        #region Function
        private Version CheckPreviousVersion()
        {
            // The 32-bit view is opened so a 64-bit system reads the same uninstall entries a
            // 32-bit process would see.
            using (RegistryKey localMachine32RegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                string subKeyValue = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{MainWindowViewModel.ApplicationKey}";
                var subKey = localMachine32RegistryKey.OpenSubKey(subKeyValue);

                if (subKey != null)
                {
                    string versionMajor = (subKey.GetValue("VersionMajor") ?? 0).ToString();
                    string versionMinor = (subKey.GetValue("VersionMinor") ?? 0).ToString();
                    string versionBuild = (subKey.GetValue("VersionBuild") ?? 0).ToString();
                    string versionRevision = (subKey.GetValue("VersionRevision") ?? 0).ToString();

                    return Version.Parse($"{versionMajor}.{versionMinor}.{versionBuild}.{versionRevision}");
                }

                // No entry means no earlier installation, which is returned as null.
                return null;
            }
        }

        private void ChooseCopy(object parameter)
        {
            Mode = InstallerMode.Copy;
            GotoNextPageCommand.Execute(parameter);
        }

        private void ChooseInstall(object parameter)
        {
            // Mode is set before the version check, so install mode stays selected even when the
            // Exists page is chosen.
            Mode = InstallerMode.Install;

            var previousVersion = CheckPreviousVersion();

            if (previousVersion != default(Version))
            {
                var currentVersion = Version.Parse($"{MainWindowViewModel.ApplicationVersionMajor}.{MainWindowViewModel.ApplicationVersionMinor}.{MainWindowViewModel.ApplicationVersionBuild}.{MainWindowViewModel.ApplicationVersionRevision}");

                if (currentVersion <= previousVersion )
                {
                    NextPage = new ExistsViewModel(MainWindowViewModel);
                }                
            }

            GotoNextPageCommand.Execute(parameter);
        }
        #endregion
    }
}
