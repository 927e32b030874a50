/*
 * Drives the account step with the three-state HasValidAccount: null means no check result yet,
 * false means no account, and true closes the step. While the state is null, the command only
 * checks again through the parent. Otherwise it asks for an account name in a child dialog and
 * creates the account through the parent. IsCreatingAccount and HasValidAccount both feed
 * CanCreateAccount, so their setters refresh the command's enabled state.
 */
namespace Jalbebex.Ttg.Noon.Stages {
    using System;
    using System.Windows.Input;

    using Jalbebex.Ttg.Dialogs.ViewModels;
    using Jalbebex.Ttg.Dialogs.Views;
    using Jalbebex.Ttg.Engine.Dialogs;
    using Jalbebex.Ttg.Engine.UI;

    public sealed class CreateAccountViewModel : ViewModelBase {
        #region Fields
        private readonly NoonViewModel parent;
        /// <summary>
        /// Starts as the value passed in by the parent; null means the check has not produced a
        /// result.
        /// </summary>
        private bool? hasValidAccount;
        private bool isCreatingAccount;
        private ICommand createAccountCommand;
        #endregion Fields

        #region Constructors
        public CreateAccountViewModel(NoonViewModel parent, bool? hasValidAccount) {
            this.parent = parent;
            this.hasValidAccount = hasValidAccount;
        }

        #endregion Constructors
        #region Properties

        #region HasValidAccount
        public bool? HasValidAccount {
            get { return this.hasValidAccount; }
            private set {
                // Notifications and command refresh run only on a real change, so setting the same
                // value twice raises nothing.
                if (this.hasValidAccount != value) {
                    this.hasValidAccount = value;
                    this.RaisePropertyChanged("HasValidAccount");
                    ((RelayCommand)this.createAccountCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion HasValidAccount

        #region IsCreatingAccount
        public bool IsCreatingAccount {
            get { return this.isCreatingAccount; }
            private set {
                if (this.isCreatingAccount != value) {
                    this.isCreatingAccount = value;
                    this.RaisePropertyChanged("IsCreatingAccount");
                    ((RelayCommand)this.createAccountCommand).RaiseCanExecuteChanged();
                }
            }
        }
        #endregion IsCreatingAccount

        #endregion Properties

        #region Commands

        #region CreateAccountCommand
        /// <summary>
        /// Created on first read and reused, so every binding shares one command instance.
        /// </summary>
        public ICommand CreateAccountCommand { get { return this.createAccountCommand ?? (this.createAccountCommand = new RelayCommand(this.CreateAccount, this.CanCreateAccount)); } }
        #endregion CreateAccountCommand

        #endregion Commands

        #region Methods

        #region CreateAccount
        /// <summary>
        /// async void because it runs as a command; the finally block clears the busy flag even
        /// when an awaited call throws, which enables the command again.
        /// </summary>
        private async void CreateAccount(object parameter) {
            try {
                this.IsCreatingAccount = true;
                // When the state is unknown, the click only checks again; creating an account is
                // offered only once the state is known to be false.
                if (this.HasValidAccount == null) {
                    this.HasValidAccount = await this.parent.HasValidAccountAsync();
                    if (this.HasValidAccount == true) {
                        this.RaiseRequestClose(true);
                    }
                    return;
                }
                var viewModel = new NoonCreateAccountViewModel();
                var view = new NoonCreateAccountView();
                // The account is created only when the dialog returns true; otherwise the state
                // stays as it was and the command remains available.
                if (await ChildDialog.ShowAsync(viewModel, view, "Erstellen", "Nicht erstellen")) {
                    this.HasValidAccount = await this.parent.CreateAccountAsync(viewModel.AccountName);
                    if (this.HasValidAccount == true) {
                        this.RaiseRequestClose(true);
                    }
                }
            } finally {
                this.IsCreatingAccount = false;
            }
        }
        /// <summary>
        /// Enabled until a valid account is confirmed and while no operation is running.
        /// </summary>
        private bool CanCreateAccount(object parameter) {
            return this.HasValidAccount != true && !this.IsCreatingAccount;
        }
        #endregion CreateAccount

        #endregion Methods
    }
}
