/*
 * Handles the step shown when the service cannot be reached: Retry asks the parent whether the
 * service is available and closes the step once it is. IsServiceAvailable is three-state, and a
 * null or false result keeps the step open. IsRetrying and IsServiceAvailable together decide
 * whether Retry can run, and both setters refresh the command.
 */
namespace Jalbebex.Ttg.Noon.Stages {
    using System;
    using System.Windows.Input;

    using Jalbebex.Ttg.Engine.UI;

    public sealed class ServiceNotAvailableViewModel : ViewModelBase {
        #region Fields
        private readonly NoonViewModel parent;
        /// <summary>
        /// Starts as the value passed in by the parent, so the step can open in the unknown or
        /// unavailable state.
        /// </summary>
        private bool? isServiceAvailable;
        private bool isRetrying;
        private ICommand retryCommand;
        #endregion Fields

        #region Constructors
        public ServiceNotAvailableViewModel(NoonViewModel parent, bool? isServiceAvailable) {
            this.parent = parent;
            this.isServiceAvailable = isServiceAvailable;
        }

        #endregion Constructors
        #region Properties

        #region IsServiceAvailable
        public bool? IsServiceAvailable {
            get { return this.isServiceAvailable; }
            private set {
                if (this.isServiceAvailable != value) {
                    this.isServiceAvailable = value;
                    // Uses the RetryCommand property rather than the field, so the command is
                    // created before it is refreshed.
                    this.RaisePropertyChanged("IsServiceAvailable");
                    ((RelayCommand)this.RetryCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion IsServiceAvailable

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

        #endregion Commands

        #region Methods

        #region Retry
        /// <summary>
        /// async void because it runs as a command; the finally block clears IsRetrying even when
        /// the availability check throws.
        /// </summary>
        private async void Retry(object parameter) {
            try {
                this.IsRetrying = true;
                // Only true closes the step; null and false both leave Retry enabled.
                this.IsServiceAvailable = await this.parent.IsServiceAvailableAsync();
                if (this.IsServiceAvailable == true) {
                    this.RaiseRequestClose(true);
                }
            } finally {
                this.IsRetrying = false;
            }
        }
        /// <summary>
        /// Disabled while a check runs and once the service is confirmed available.
        /// </summary>
        private bool CanRetry(object parameter) {
            return this.IsServiceAvailable != true && !this.IsRetrying;
        }
        #endregion Retry

        #endregion Methods
    }
}
