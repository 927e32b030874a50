using System.Security.Cryptography;
using System.Windows.Input;

using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Dialogs;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Noon.Stages
{
    /// <summary>
    /// Holds the ViewModel for unlocking the school with an admin password.
    /// </summary>
    public sealed class UnlockSchoolViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds a reference to the parent ViewModel.
        /// </summary>
        private readonly NoonViewModel parent;

        /// <summary>
        /// Indicates if Noon has been unlocked for use with an admin password.
        /// </summary>
        private bool? isUnlocked;

        /// <summary>
        /// Indicates if Noon is currently attempting to unlock with an admin password.
        /// </summary>
        private bool isUnlocking;

        /// <summary>
        /// Holds the backing store for the UnlockCommand property.
        /// </summary>
        private ICommand unlockCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UnlockSchoolViewModel"/> class.
        /// </summary>
        /// <param name="parent">A reference to the parent ViewModel.</param>
        /// <param name="isUnlocked">
        /// <c>true</c> if the school has already been unlocked with an admin password,
        /// <c>false</c> if the school has been locked with an admin password, or
        /// <c>null</c> if the school has not been aware of an admin password.
        /// </param>
        public UnlockSchoolViewModel(NoonViewModel parent, bool? isUnlocked)
        {
            // Store the reference and the indicator.
            this.parent = parent;
            // Writes the field directly, so neither a notification nor a command refresh happens
            // before the command exists.
            this.isUnlocked = isUnlocked;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether Noon has been unlocked for use with an admin password.
        /// </summary>
        public bool? IsUnlocked
        {
            get
            {
                return this.isUnlocked;
            }

            private set
            {
                if (this.isUnlocked != value)
                {
                    this.isUnlocked = value;
                    // The command is created lazily in UnlockCommand, so this refresh needs that
                    // getter to have run first. It updates CanUnlock, which depends on this value.
                    this.RaisePropertyChanged("IsUnlocked");
                    ((RelayCommand)this.unlockCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether Noon is currently attempting to unlock with an admin password.
        /// </summary>
        public bool IsUnlocking
        {
            get
            {
                return this.isUnlocking;
            }

            private set
            {
                if (this.isUnlocking != value)
                {
                    this.isUnlocking = value;
                    // Same rule as IsUnlocked: the command must already exist. A running check
                    // changes whether unlocking is allowed.
                    this.RaisePropertyChanged("IsUnlocking");
                    ((RelayCommand)this.unlockCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets the command to execute when unlocking Noon with an admin password.
        /// </summary>
        public ICommand UnlockCommand
        {
            get
            {
                // Backed by a read-only property: either initialize and get, or just get the current command.
                if (this.unlockCommand == null)
                {
                    // Created on first read. CanUnlock reads IsUnlocked and IsUnlocking, which is
                    // why both setters refresh this command.
                    this.unlockCommand = new RelayCommand(this.Unlock, this.CanUnlock);
                }

                return this.unlockCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unlocks Noon for use with an admin password.
        /// </summary>
        /// <param name="parameter">A parameter of the action.</param>
        private async void Unlock(object parameter)
        {
            // As an async void command handler this is not awaited by anyone. The finally resets
            // IsUnlocking whether the dialog is cancelled, the check fails or an exception is
            // thrown.
            try
            {
                // Indicate I am unlocking Noon.
                this.IsUnlocking = true;

                // Show the dialog for entering the password.
                var dialogViewModel = new NoonUnlockSchoolViewModel(false);
                var dialogView = new NoonUnlockSchoolView();
                // The password is checked only when the dialog is confirmed. Cancelling leaves
                // IsUnlocked unchanged.
                if (await ChildDialog.ShowAsync(dialogViewModel, dialogView, "Freischalten", "Nicht freischalten"))
                {
                    // Check with the admin password.
                    this.IsUnlocked = await this.parent.UnlockSchoolAsync(dialogViewModel.AdminPassword);

                    // When Noon has been unlocked, continue the process.
                    if (this.IsUnlocked == true)
                    {
                        // The close request is made only for a true result. A false or null result
                        // keeps the stage open, and the command is enabled again once IsUnlocking
                        // is reset.
                        this.RaiseRequestClose(true);
                    }
                }
            }
            finally
            {
                // Indicate I am no longer unlocking Noon.
                this.IsUnlocking = false;
            }
        }

        /// <summary>
        /// Determines if the <see cref="Unlock(object)"/> action can be performed.
        /// </summary>
        /// <param name="parameter">A parameter of the action.</param>
        /// <returns><c>true</c> if the action can be performed, or <c>false</c> if not.</returns>
        private bool CanUnlock(object parameter)
        {
            // Disabled while a check runs, so a second dialog cannot open, and once unlocked. Both
            // false and null allow an unlock attempt.
            return this.IsUnlocked != true && !this.IsUnlocking;
        }

        #endregion
    }
}
