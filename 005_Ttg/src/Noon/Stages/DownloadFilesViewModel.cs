/*
 * Handles a failed file download: Retry asks the parent to download again and closes this step
 * once the download succeeds. HasDownloadedFiles and IsRetrying together decide whether Retry can
 * run, and both setters refresh the command so a bound button follows them.
 */
namespace Jalbebex.Ttg.Noon.Stages {
    using System.Windows.Input;

    using Jalbebex.Ttg.Engine.UI;

    public sealed class DownloadFilesViewModel : ViewModelBase {
        #region Fields
        private readonly NoonViewModel parent;
        /// <summary>
        /// Both start false, so Retry is enabled as soon as the view binds.
        /// </summary>
        private bool hasDownloadedFiles, isRetrying;
        private ICommand retryCommand;
        #endregion Fields

        #region Constructors
        public DownloadFilesViewModel(NoonViewModel parent) {
            this.parent = parent;
        }

        #endregion Constructors
        #region Properties

        #region HasDownloadedFiles
        public bool HasDownloadedFiles {
            get { return this.hasDownloadedFiles; }
            private set {
                if (this.hasDownloadedFiles != value) {
                    this.hasDownloadedFiles = value;
                    this.RaisePropertyChanged("HasDownloadedFiles");
                    ((RelayCommand)this.retryCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion HasDownloadedFiles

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
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public ICommand RetryCommand { get { return this.retryCommand ?? (this.retryCommand = new RelayCommand(this.Retry, this.CanRetry)); } }
        #endregion RetryCommand

        #endregion Commands

        #region Methods

        #region Retry
        /// <summary>
        /// async void because it runs as a command; the finally block clears IsRetrying even when
        /// the download call throws, which enables the command again.
        /// </summary>
        private async void Retry(object parameter) {
            try {
                this.IsRetrying = true;
                // A false result leaves the step open and lets the user retry.
                this.HasDownloadedFiles = await this.parent.DownloadFilesAsync(true);
                if (this.HasDownloadedFiles) {
                    this.RaiseRequestClose(true);
                }
            } finally {
                this.IsRetrying = false;
            }
        }
        /// <summary>
        /// Disabled while a download runs and after one has succeeded.
        /// </summary>
        private bool CanRetry(object parameter) {
            return !this.HasDownloadedFiles && !this.IsRetrying;
        }
        #endregion Retry

        #endregion Methods
    }
}
