/*
 * Handles the licence step, with two three-state flags taken from the parent's licence check:
 * whether a licence exists and whether preview mode is allowed. Retry checks the licence again and
 * closes the step when a licence is found. Continue closes the step without a licence, but only
 * when preview mode is true. OpenWebsite starts the default browser on the shop page and shows an
 * error dialog if no browser can be launched. Each setter refreshes only the command whose enabled
 * state depends on that flag.
 */
namespace Jalbebex.Ttg.Noon.Stages {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Input;

    using Jalbebex.Ttg.Engine.UI;

    public sealed class NoLicenseViewModel : ViewModelBase {
        #region Fields
        private readonly NoonViewModel parent;
        private bool? hasLicense;
        /// <summary>
        /// Null or false keeps ContinueCommand disabled; only true enables it.
        /// </summary>
        private bool? isPreviewMode;
        private bool isRetrying;
        private ICommand retryCommand, continueCommand, openWebsiteCommand;
        #endregion Fields

        #region Constructors
        public NoLicenseViewModel(NoonViewModel parent, bool? hasLicense, bool? isPreviewMode) {
            this.parent = parent;
            this.hasLicense = hasLicense;
            this.isPreviewMode = isPreviewMode;
        }

        #endregion Constructors
        #region Properties

        #region HasLicense
        public bool? HasLicense {
            get { return this.hasLicense; }
            private set {
                if (this.hasLicense != value) {
                    this.hasLicense = value;
                    // Uses the property rather than the field, so the command exists before it is
                    // refreshed.
                    this.RaisePropertyChanged("HasLicense");
                    ((RelayCommand)this.RetryCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion HasLicense

        #region IsPreviewMode
        public bool? IsPreviewMode {
            get { return this.isPreviewMode; }
            private set {
                if (this.isPreviewMode != value) {
                    this.isPreviewMode = value;
                    // Only ContinueCommand depends on preview mode, so it is the only command
                    // refreshed here.
                    this.RaisePropertyChanged("IsPreviewMode");
                    ((RelayCommand)this.ContinueCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion IsPreviewMode

        #region IsRetrying
        public bool IsRetrying {
            get { return this.isRetrying; }
            private set {
                if (this.isRetrying != value) {
                    this.isRetrying = value;
                    this.RaisePropertyChanged("IsRetrying");
                    ((RelayCommand)this.RetryCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion IsRetrying

        #endregion Properties

        #region Commands

        #region RetryCommand
        public ICommand RetryCommand { get { return this.retryCommand ?? (this.retryCommand = new RelayCommand(this.Retry, this.CanRetry)); } }
        #endregion RetryCommand

        #region ContinueCommand
        public ICommand ContinueCommand { get { return this.continueCommand ?? (this.continueCommand = new RelayCommand(this.Continue, this.CanContinue)); } }
        #endregion ContinueCommand

        #region OpenWebsiteCommand
        /// <summary>
        /// Has no CanExecute, so it stays enabled in every state.
        /// </summary>
        public ICommand OpenWebsiteCommand { get { return this.openWebsiteCommand ?? (this.openWebsiteCommand = new RelayCommand(this.OpenWebsite)); } }
        #endregion OpenWebsiteCommand

        #endregion Commands

        #region Methods

        #region Retry
        /// <summary>
        /// async void because it runs as a command; the finally block clears IsRetrying even when
        /// the check throws.
        /// </summary>
        private async void Retry(object parameter) {
            try {
                this.IsRetrying = true;
                // The result may be null; the null-conditional access then sets both flags to
                // null, which means unknown, instead of throwing.
                var licenseState = await this.parent.HasLicenseAsync();
                this.HasLicense = licenseState?.Item1;
                this.IsPreviewMode = licenseState?.Item2;
                if (this.HasLicense == true) {
                    this.RaiseRequestClose(true);
                }
            } finally {
                this.IsRetrying = false;
            }
        }
        private bool CanRetry(object parameter) {
            return this.HasLicense != true && !this.IsRetrying;
        }
        #endregion Retry

        #region Continue
        /// <summary>
        /// Checks again even though CanContinue guards it, so a direct call closes the step only in
        /// preview mode.
        /// </summary>
        private void Continue(object parameter) {
            if (this.IsPreviewMode == true) {
                this.RaiseRequestClose(true);
            }
        }
        private bool CanContinue(object parameter) {
            return this.IsPreviewMode == true;
        }
        #endregion Continue

        #region OpenWebsite
        /// <summary>
        /// UseShellExecute hands the address to the shell, which opens it in the default browser.
        /// </summary>
        private void OpenWebsite(object parameter) {
            try {
                Process.Start(new ProcessStartInfo("http://shop.vendor.example") { UseShellExecute = true });
            } catch (Win32Exception e) {
                Dialog.ShowError(
                    "Der Browser konnte nicht gestartet werden",
                    "Vergewissern Sie sich, dass auf dieserm Computer ein Browser installiert ist und dass dieser als Standardprogramm für Webseiten eingestellt ist.",
                    e,
                    true,
                    false
                );
            }
        }
        #endregion OpenWebsite

        #endregion Methods
    }
}
