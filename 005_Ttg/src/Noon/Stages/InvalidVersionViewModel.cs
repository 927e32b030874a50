/*
 * Checks this program's version against a minimum and maximum version obtained from the parent,
 * and closes the step once the version lies in range. IsValidVersion is three-state: null when no
 * range could be obtained, false when the version is outside the range, true when it is inside.
 * Retry fetches the range again and recomputes that state, and IsRetrying keeps the command
 * disabled while a fetch is in progress.
 */
namespace Jalbebex.Ttg.Noon.Stages {
    using System;
    using System.Windows.Input;

    using Jalbebex.Ttg.Engine.Core;
    using Jalbebex.Ttg.Engine.UI;

    public sealed class InvalidVersionViewModel : ViewModelBase {
        #region Fields
        private readonly NoonViewModel parent;
        private bool? isValidVersion;
        private bool isRetrying;
        private ICommand retryCommand;
        #endregion Fields

        #region Constructors
        public InvalidVersionViewModel(NoonViewModel parent, bool? isValidVersion) {
            this.parent = parent;
            this.isValidVersion = isValidVersion;
        }

        #endregion Constructors
        #region Properties

        #region IsValidVersion
        public bool? IsValidVersion {
            get { return this.isValidVersion; }
            private set {
                if (this.isValidVersion != value) {
                    this.isValidVersion = value;
                    // Goes through the RetryCommand property rather than the field, so the command
                    // is created if the view has not read it yet.
                    this.RaisePropertyChanged("IsValidVersion");
                    ((RelayCommand)this.RetryCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion IsValidVersion

        #region IsRetrying
        public bool IsRetrying {
            get { return this.isRetrying; }
            private set {
                if (this.isRetrying != value) {
                    this.isRetrying = value;
                    this.RaisePropertyChanged("IsRetrying");
                    ((RelayCommand)this.retryCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion IsRetrying

        #endregion Properties

        #region Commands

        #region RetryCommand
        public ICommand RetryCommand { get { return this.retryCommand ?? (this.retryCommand = new RelayCommand(this.Retry, this.CanRetry)); } }
        #endregion RetryCommand

        #endregion Commands

        #region Methods

        #region Retry
        /// <summary>
        /// async void because it runs as a command; the finally block clears IsRetrying even when
        /// the fetch throws.
        /// </summary>
        private async void Retry(object parameter) {
            try {
                this.IsRetrying = true;
                // The result is a pair of lower and upper versions; null means no requirement
                // could be obtained, so the state goes back to unknown.
                var range = await this.parent.GetVersionRequirementsAsync();
                if (range == null) {
                    this.IsValidVersion = null;
                    return;
                }
                Version currentVersion = EntryAssembly.CurrentVersion;
                var undefined = new Version(0, 0, 0, 0);
                this.IsValidVersion = (range.Item1 == undefined || currentVersion >= range.Item1) && (range.Item2 == undefined || currentVersion <= range.Item2);
                if (this.IsValidVersion == true) {
                    this.RaiseRequestClose(true);
                }
            } finally {
                this.IsRetrying = false;
            }
        }
        /// <summary>
        /// Enabled while the version is not confirmed valid and no fetch is running.
        /// </summary>
        private bool CanRetry(object parameter) {
            return this.IsValidVersion != true && !this.IsRetrying;
        }
        #endregion Retry

        #endregion Methods
    }
}
