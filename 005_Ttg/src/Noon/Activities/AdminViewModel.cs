using System.Windows;
using System.Windows.Input;

using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Noon.Actions;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Activities
{
    /// <summary>
    /// Holds the ViewModel for the admin activity.
    /// </summary>
    public sealed class AdminViewModel : ActivityViewModel
    {
        #region Fields

        /// <summary>
        /// Holds a reference to the parent ViewModel.
        /// </summary>
        private readonly NoonViewModel parent;

        /// <summary>
        /// Holds the ViewModel for logging in with the admin password.
        /// </summary>
        private readonly LoginViewModel loginViewModel;

        /// <summary>
        /// Holds the ViewModel for the menu.
        /// </summary>
        private readonly MenuViewModel menuViewModel;

        /// <summary>
        /// Holds the ViewModel for managing the local accounts.
        /// </summary>
        private readonly ManageAccountsViewModel manageAccountsViewModel;

        /// <summary>
        /// Holds the current action.
        /// </summary>
        private ViewModelBase currentAction;

        /// <summary>
        /// Holds the backing store for the LogoutCommand property.
        /// </summary>
        private ICommand logoutCommand;

        /// <summary>
        /// Indicates if the application is currently logging out.
        /// </summary>
        private bool isLoggingOut;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instnace of the <see cref="AdminViewModel"/> class.
        /// </summary>
        /// <param name="parent">A reference to the parent ViewModel.</param>
        public AdminViewModel(NoonViewModel parent)
        {
            // Store the reference to the parent.
            this.parent = parent;

            // Initialize all view models.
            this.loginViewModel = new LoginViewModel(this.parent);
            // The children get this instance so they can switch the current action.
            this.menuViewModel = new MenuViewModel(this, this.parent);
            this.manageAccountsViewModel = new ManageAccountsViewModel(this, this.parent);
            // When the login view model asks to close, the menu is shown, which also makes
            // IsLoggedIn true.
            this.loginViewModel.RequestClose += (s, a) => this.ShowMenu();

            // Start with the login action.
            this.currentAction = this.loginViewModel;

            // Set the title to indicate the current username.
            this.Title = $"Verwaltung (Benutzer: {this.parent.AccountName})";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the current action.
        /// </summary>
        public ViewModelBase CurrentAction
        {
            get
            {
                return this.currentAction;
            }

            private set
            {
                // IsLoggedIn derives from the current action and CanLogout uses both, so all three
                // must be refreshed on every change.
                if (this.currentAction != value)
                {
                    this.currentAction = value;
                    this.RaisePropertyChanged(nameof(this.CurrentAction));
                    this.RaisePropertyChanged(nameof(this.IsLoggedIn));
                    ((RelayCommand)this.LogoutCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets whether the application is currently logged in.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                // Every action other than login counts as logged in, including the menu and
                // account management.
                return !(this.CurrentAction is LoginViewModel);
            }
        }

        /// <summary>
        /// Gets whether the application is currently logging out.
        /// </summary>
        public bool IsLoggingOut
        {
            get
            {
                return this.isLoggingOut;
            }

            private set
            {
                // CanLogout reads this flag, so the command is re-queried on every change.
                if (this.isLoggingOut != value)
                {
                    this.isLoggingOut = value;
                    this.RaisePropertyChanged(nameof(this.IsLoggingOut));
                    ((RelayCommand)this.LogoutCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets the child ViewModel for logging in.
        /// </summary>
        public LoginViewModel LoginViewModel
        {
            get
            {
                return this.loginViewModel;
            }
        }

        /// <summary>
        /// Gets the command to execute when the user wants to log out.
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                // Backed by a read-only property: either initialize and get, or just get the current command.
                if (this.logoutCommand == null)
                {
                    // Created once. The property setters cast it to RelayCommand, so it must stay
                    // one.
                    this.logoutCommand = new RelayCommand(this.Logout, this.CanLogout);
                }

                return this.logoutCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the menu.
        /// </summary>
        public void ShowMenu()
        {
            this.CurrentAction = this.menuViewModel;
        }

        /// <summary>
        /// Shows the user management.
        /// </summary>
        public void ShowManageAccounts()
        {
            this.CurrentAction = this.manageAccountsViewModel;
        }

        /// <summary>
        /// Logs out the application.
        /// </summary>
        /// <param name="parameter">A parameter for the action.</param>
        private void Logout(object parameter)
        {
            // While the flag is set, CanLogout refuses another logout. The finally block clears it
            // even if switching actions throws. The password is cleared before the login view is
            // shown again.
            try
            {
                // Indicate I am logging out.
                this.IsLoggingOut = true;

                // Clear the password.
                this.loginViewModel.ProtectedPassword = null;

                // Log out from there.
                this.CurrentAction = this.loginViewModel;
            }
            finally
            {
                // Indicate that I have finished logging out.
                this.IsLoggingOut = false;
            }
        }

        /// <summary>
        /// Determines if the <see cref="Logout(object)"/> action can be performed.
        /// </summary>
        /// <param name="parameter">A parameter of the action.</param>
        /// <returns><c>true</c> if the action can be performed, or <c>false</c> if not.</returns>
        private bool CanLogout(object parameter)
        {
            return !this.IsLoggingOut && this.IsLoggedIn;
        }

        #endregion
    }
}
