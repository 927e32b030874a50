/*
 * Backs a registration screen. OrderViewModel holds the school number, registration key and name,
 * flags for the licensed modules and the subscription state, and commands that register, copy the
 * license file out, and open the school's website or mail client. Load reads the settings and the
 * SchoolInfo contact details, then copies the current license into the flags; Save writes back
 * only the school number and the contact details. Register tries an online check first and, when
 * that gives no answer, falls back to a license file the user picks; on success it installs the
 * license, refreshes the flags and stores the key and name. SchoolInfo is a plain set of contact
 * strings persisted under School.* setting keys.
 */
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using UI = Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.ViewModels
{
    /// <summary>
    /// Implements IPersistent through Load and Save. Each setter raises change notification only
    /// when the value differs, so assigning the same value again, as Load may do, fires nothing.
    /// </summary>
    public sealed class OrderViewModel : ViewModelBase, IPersistent
    {
        private bool isReportModuleRegistred;
        private bool isReferenceModuleRegistred;
        private bool isDocumentationModuleRegistred;
        private bool isSubscription;
        private string schoolNumber;
        private string registrationKey;
        private string schoolName;
        private string endOfSubscription;
        private ICommand registerCommand;
        private ICommand passLicenseFileCommand;
        private ICommand openWebsiteCommand;
        private ICommand openMailCommand;

        public OrderViewModel()
        {
            // Created in the constructor, so Load can call SchoolDetails.Load without a null
            // check; the private setter keeps outside code from replacing the instance.
            SchoolDetails = new SchoolInfo();
        }

        public SchoolInfo SchoolDetails
        {
            get;
            private set;
        }

        public string SchoolNumber
        {
            get
            {
                return schoolNumber;
            }

            set
            {
                if(schoolNumber != value)
                {
                    schoolNumber = value;
                    RaisePropertyChanged("SchoolNumber");
                }
            }
        }

        public string RegistrationKey
        {
            get
            {
                return registrationKey;
            }

            set
            {
                if(registrationKey != value)
                {
                    registrationKey = value;
                    RaisePropertyChanged("RegistrationKey");
                }
            }
        }

        public string SchoolName
        {
            get
            {
                return schoolName;
            }

            // Private setter: within this class the name changes only in Load and after a
            // successful Register, never through a binding.
            private set
            {
                if(schoolName != value)
                {
                    schoolName = value;
                    RaisePropertyChanged("SchoolName");
                }
            }
        }

        public bool IsReportModuleRegistred
        {
            get
            {
                return isReportModuleRegistred;
            }

            set
            {
                if(isReportModuleRegistred != value)
                {
                    isReportModuleRegistred = value;
                    RaisePropertyChanged("IsReportModuleRegistred");
                    // IsAnyModuleRegistred is computed from the three module flags, so each flag
                    // setter must also announce it; any new module flag needs the same second
                    // notification.
                    RaisePropertyChanged("IsAnyModuleRegistred");
                }
            }
        }

        public bool IsReferenceModuleRegistred
        {
            get
            {
                return isReferenceModuleRegistred;
            }

            set
            {
                if(isReferenceModuleRegistred != value)
                {
                    isReferenceModuleRegistred = value;
                    RaisePropertyChanged("IsReferenceModuleRegistred");
                    RaisePropertyChanged("IsAnyModuleRegistred");
                }
            }
        }

        public bool IsDocumentationModuleRegistred
        {
            get
            {
                return isDocumentationModuleRegistred;
            }

            set
            {
                if(isDocumentationModuleRegistred != value)
                {
                    isDocumentationModuleRegistred = value;
                    RaisePropertyChanged("IsDocumentationModuleRegistred");
                    RaisePropertyChanged("IsAnyModuleRegistred");
                }
            }
        }

        public bool IsSubscription
        {
            get
            {
                return isSubscription;
            }

            set
            {
                if(isSubscription != value)
                {
                    isSubscription = value;
                    RaisePropertyChanged("IsSubscription");
                }
            }
        }

        /// <summary>
        /// Has no backing field and is true when at least one module is licensed; for example,
        /// report false, reference true and documentation false gives true.
        /// </summary>
        public bool IsAnyModuleRegistred
        {
            get
            {
                return IsReportModuleRegistred || IsReferenceModuleRegistred || IsDocumentationModuleRegistred;
            }
        }

        public string EndOfSubscription
        {
            get
            {
                return endOfSubscription;
            }

            set
            {
                if(endOfSubscription != value)
                {
                    endOfSubscription = value;
                    RaisePropertyChanged("EndOfSubscription");
                }
            }
        }
        
        public ICommand RegisterCommand
        {
            get
            {
                // Each command is created on the first get and cached in its field, so bindings
                // always receive the same instance.
                return registerCommand ?? (registerCommand = new RelayCommand(Register, CanRegister));
            }
        }

        public ICommand PassLicenseFileCommand
        {
            get
            {
                return passLicenseFileCommand ?? (passLicenseFileCommand = new RelayCommand(PassLicenseFile, CanPassLicenseFile));
            }
        }

        public ICommand OpenWebsiteCommand
        {
            get
            {
                return openWebsiteCommand ?? (openWebsiteCommand = new RelayCommand(OpenWebsite, CanOpenWebsite));
            }
        }

        public ICommand OpenMailCommand
        {
            get
            {
                return openMailCommand ?? (openMailCommand = new RelayCommand(OpenMail, CanOpenMail));
            }
        }

        /// <summary>
        /// The command is enabled only while the license file exists in the dynamic data folder;
        /// the file system is checked on every call.
        /// </summary>
        private bool CanPassLicenseFile(object parameter)
        {
            string filePath = Path.Combine(Folder.DynamicData, "TLH to Go.License");

            if (System.IO.File.Exists(filePath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the license file into a folder the user picks, overwriting any file with the same
        /// name there, and then opens that folder. If the picker is cancelled, nothing happens.
        /// </summary>
        private void PassLicenseFile(object parameter)
        {
            string sourceFilePath = Path.Combine(Folder.DynamicData, "TLH to Go.License");

            using (System.Windows.Forms.FolderBrowserDialog picker = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (picker.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string destinationFilePath = Path.Combine(picker.SelectedPath, "TLH to Go.License");

                    // Access-denied and I/O failures during the copy are logged and reported to
                    // the user with the same error message.
                    try
                    {
                        System.IO.File.Copy(sourceFilePath, destinationFilePath, true);
                        // Starting a folder path through the shell opens it in the file browser,
                        // so the user sees where the copy went.
                        Process.Start(picker.SelectedPath);
                    }
                    catch(UnauthorizedAccessException exception)
                    {
                        Engine.Core.Event.LogException(exception, true);
                        UI.Dialog.ShowError("Die Lizenzdatei konnte nicht kopiert werden", null, null, true, false);
                    }
                    catch(IOException exception)
                    {
                        Engine.Core.Event.LogException(exception, true);
                        UI.Dialog.ShowError("Die Lizenzdatei konnte nicht kopiert werden", null, null, true, false);
                    }
                }
            }
        }

        /// <summary>
        /// The URL is handed to the shell, which opens it with the program registered for web
        /// pages; Win32Exception is raised when no such program can be started.
        /// </summary>
        private void OpenWebsite(object parameter)
        {
            try
            {
                Process.Start(SchoolDetails.Internet);
            }
            catch(Win32Exception exception)
            {
                Dialog.ShowError("Der Browser konnte nicht gestartet werden", "Vergewissern Sie sich, dass auf dieserm Computer ein Browser installiert ist und dass dieser als Standardprogramm für Webseiten eingestellt ist.", exception, true, false);
            }
        }

        private bool CanOpenWebsite(object parameter)
        {
            // Enabled only for a non-blank address, so the command never passes an empty or
            // whitespace URL to Process.Start.
            return SchoolDetails != null && !String.IsNullOrWhiteSpace(SchoolDetails.Internet);
        }

        private void OpenMail(object parameter)
        {
            try
            {
                // Prefixing mailto: makes the shell start the default mail program with the
                // school's address as recipient.
                Process.Start("mailto:" + SchoolDetails.Email);
            }
            catch(Win32Exception exception)
            {
                Dialog.ShowError("Das Standard-E-Mail-Programm konnte nicht gestartet werden", "Vergewissern Sie sich, dass auf dieserm Computer ein E-Mail-Programm installiert ist und dass dieses als Standardprogramm für E-Mails eingestellt ist.", exception, true, false);
            }
        }

        private bool CanOpenMail(object parameter)
        {
            // Same rule as CanOpenWebsite: a blank address disables the mail command.
            return SchoolDetails != null && !string.IsNullOrWhiteSpace(SchoolDetails.Email);
        }

        /// <summary>
        /// Missing settings become empty strings rather than null, so CanRegister and
        /// ValidateProperty treat them as blank. Always returns true.
        /// </summary>
        public bool Load()
        {
            SchoolNumber = (string)Setting.Get("School.Number") ?? string.Empty;
            RegistrationKey = (string)Setting.Get("School.RegistrationKey") ?? string.Empty;
            SchoolName = (string)Setting.Get("School.Name") ?? string.Empty;

            // LoadLicense leaves the module flags and the subscription end untouched when no
            // license is current, so they keep the values they already had.
            SchoolDetails.Load();
            LoadLicense();

            return true;
        }

        /// <summary>
        /// Writes only the school number and the contact details; RegistrationKey and SchoolName
        /// are written by Register after a successful check, not here. Always returns true.
        /// </summary>
        public bool Save()
        {
            // Local
            Setting.Set("School.Number", SchoolNumber);

            // Custom
            SchoolDetails.Save();

            return true;
        }

        private void LoadLicense()
        {
            Framework.License license = Registration.GetCurrentLicense();

            if (license != null)
            {
                IsReportModuleRegistred = license.HasReportModule;
                IsReferenceModuleRegistred = license.HasReferenceModule;
                IsDocumentationModuleRegistred = license.HasDocumentationModule;
                IsSubscription = license.IsSubscription;

                // The timestamp is taken as a DateTime tick count (100-nanosecond units since year
                // 1) and formatted with the current culture's short date pattern.
                EndOfSubscription = new DateTime(license.Timestamp).ToShortDateString();
            }
        }

        // Parameter wird für die Bindung an einen Button benötigt.
        private void Register(object parameter)
        {
            // Receives the license from whichever check ran; it is used only once a check has
            // returned something other than false.
            Framework.License newLicense;
            // CheckOnline answers in three ways: false rejects the credentials, null means the
            // online check could not be done, and any other result falls straight through to
            // applying the license.
            bool? check = Registration.CheckOnline(SchoolNumber, RegistrationKey, out newLicense);

            if (check == false)
            {
                Dialog.ShowInfo("TLH to Go konnte nicht registriert werden", "Die Schulnummer oder der Registrierungsschlüssel ist ungültig. Bitte überprüfen Sie die Schreibweise und versuchen Sie es erneut.");

                return;
            }

            // Offline fallback: declining the question, cancelling the file dialog, choosing the
            // already installed file, or a false offline check each return early; otherwise
            // execution continues to apply the license.
            if (check == null)
            {
                if (Dialog.ShowQuestion("Keine Online-Registrierung möglich", "Die Online-Registrierung konnte nicht durchgeführt werden, vielleicht ist keine Internetverbindung vorhanden. Möchten Sie TLH to Go stattdessen mit einer Datei (offline) registrieren?", "Offline registrieren", "Später registrieren"))
                {
                    OpenFileDialog dialog = new OpenFileDialog()
                    {
                        Title = "Auswahl der Lizenzdatei",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer),
                        Filter = "TLH to Go - Lizenzdatei (*.license)|*.license",
                        DefaultExt = ".license"
                    };

                    // The chosen file is copied into the dynamic data folder under a fixed name,
                    // and CheckOffline validates that copy rather than the original.
                    string destinationFilePath = Path.Combine(Folder.DynamicData, "TLH to Go.license");

                    if (dialog.ShowDialog() == true)
                    {
                        // Copying a file onto itself would fail, so a case-insensitive path
                        // comparison catches the installed file and stops here with a message.
                        if (String.Compare(dialog.FileName, destinationFilePath, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            Dialog.ShowInfo("TLH to Go ist bereits mit der gewählten Lizenzdatei registriert");
                            return;
                        }

                        // The copy happens before CheckOffline runs, so the file on disk is
                        // replaced whether or not the check accepts it.
                        System.IO.File.Copy(dialog.FileName, destinationFilePath, true);

                        if (Registration.CheckOffline(SchoolNumber, RegistrationKey, destinationFilePath, out newLicense) == false)
                        {
                            Dialog.ShowInfo("TLH to Go konnte nicht registriert werden", "Die Schulnummer oder der Registrierungscode ist ungültig. Bitte überprüfen Sie die Schreibweise und versuchen Sie es erneut.");

                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            // Übernehmen
            Registration.SetCurrentLicense(newLicense);
            // Re-reading the current license right after setting it updates the module flags and
            // the subscription end from the new license.
            LoadLicense();

            // The key and the school name are persisted only here, after registration succeeds;
            // Save does not write them.
            Setting.Set("School.RegistrationKey", RegistrationKey);

            SchoolName = newLicense.SchoolName;
            Setting.Set("School.Name", SchoolName);

            // Anzeigen
            Dialog.ShowInfo("TLH to Go wurde erfolgreich registriert");
        }

        private bool CanRegister(object parameter)
        {
            // Both fields must be non-blank; input that holds only whitespace counts as empty.
            return !String.IsNullOrWhiteSpace(SchoolNumber) && !String.IsNullOrWhiteSpace(RegistrationKey);
        }

        /// <summary>
        /// Returns a formatted error message for a blank school number or registration key, and
        /// null for valid values or any other property name.
        /// </summary>
        protected override string ValidateProperty(string propertyName)
        {

            if (propertyName == "SchoolNumber" && String.IsNullOrWhiteSpace(SchoolNumber))
            {
                return String.Format(Strings.ValueMustNotBeEmpty, "Schulnummer");
            }

            if (propertyName == "RegistrationKey" && String.IsNullOrWhiteSpace(RegistrationKey))
            {
                return String.Format(Strings.ValueMustNotBeEmpty, "Registrierungsschlüssel");
            }

            return null;
        }
    }

    /// <summary>
    /// Plain contact properties without change notification, persisted one to one under School.*
    /// setting keys.
    /// </summary>
    public sealed class SchoolInfo : IPersistent
    {
        public string Street
        {
            get;
            set;
        }

        public string ZipCode
        {
            get;
            set;
        }

        public string Place
        {
            get;
            set;
        }

        public string Phone
        {
            get;
            set;
        }

        public string Fax
        {
            get;
            set;
        }

        public string Email
        {
            get;
            set;
        }

        public string Internet
        {
            get;
            set;
        }

        public bool Load()
        {
            // Missing values become empty strings, so CanOpenWebsite and CanOpenMail see a blank
            // value instead of null.
            Street = (string)Setting.Get("School.Street") ?? string.Empty;
            ZipCode = (string)Setting.Get("School.ZipCode") ?? string.Empty;
            Place = (string)Setting.Get("School.Place") ?? string.Empty;
            Phone = (string)Setting.Get("School.Phone") ?? string.Empty;
            Fax = (string)Setting.Get("School.Fax") ?? string.Empty;
            Email = (string)Setting.Get("School.Email") ?? string.Empty;
            Internet = (string)Setting.Get("School.Internet") ?? string.Empty;

            return true;
        }

        public bool Save()
        {
            Setting.Set("School.Street", Street);
            Setting.Set("School.ZipCode", ZipCode);
            Setting.Set("School.Place", Place);
            Setting.Set("School.Phone", Phone);
            Setting.Set("School.Fax", Fax);
            Setting.Set("School.Email", Email);
            Setting.Set("School.Internet", Internet);

            return true;
        }
    }
}
