using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Input;

using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Noon.Stages
{
    /// <summary>
    /// Holds the ViewModel for requesting user names from the school.
    /// </summary>
    public sealed class GetUsersViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds a reference to the parent ViewModel.
        /// </summary>
        private readonly NoonViewModel parent;

        /// <summary>
        /// Holds a mutable collection of the usernames.
        /// </summary>
        private readonly List<UserViewModel> userNames;

        /// <summary>
        /// Indicates if any user names are available.
        /// </summary>
        private bool hasUsers;

        /// <summary>
        /// Indicates if Noon is currently getting the user names from the school.
        /// </summary>
        private bool isGettingUsers;

        /// <summary>
        /// Holds the backing store for the GetUsersCommand property.
        /// </summary>
        private ICommand getUsersCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GetUsersViewModel"/> class.
        /// </summary>
        /// <param name="parent">A reference to the parent ViewModel.</param>
        public GetUsersViewModel(NoonViewModel parent)
        {
            // Store the reference.
            this.parent = parent;

            // Initialize the collections.
            this.userNames = new List<UserViewModel>();
            // The wrapper reads the live list, so names added later through userNames show up in
            // UserNames without swapping the collection, though it raises no change events of its
            // own.
            this.UserNames = new ReadOnlyCollection<UserViewModel>(this.userNames);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the available user names in Noon.
        /// </summary>
        public ReadOnlyCollection<UserViewModel> UserNames { get; private set; }

        /// <summary>
        /// Gets or sets whether any user names are available.
        /// </summary>
        public bool HasUsers
        {
            get
            {
                return this.hasUsers;
            }

            private set
            {
                if (this.hasUsers != value)
                {
                    this.hasUsers = value;
                    this.RaisePropertyChanged("HasUsers");
                    ((RelayCommand)this.getUsersCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether user names are currently gotten from the school.
        /// </summary>
        public bool IsGettingUsers
        {
            get
            {
                return this.isGettingUsers;
            }

            private set
            {
                if (this.isGettingUsers != value)
                {
                    this.isGettingUsers = value;
                    this.RaisePropertyChanged("IsGettingUsers");
                    ((RelayCommand)this.getUsersCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Gets the command to execute when getting user names from the school.
        /// </summary>
        public ICommand GetUsersCommand
        {
            get
            {
                // Backed by a read-only property: either initialize and get, or just get the current command.
                if (this.getUsersCommand == null)
                {
                    // Created on first read, so every binding gets the same command instance and
                    // the same CanExecuteChanged event.
                    this.getUsersCommand = new RelayCommand(this.GetUsers, this.CanGetUsers);
                }

                return this.getUsersCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the usernames from Noon.
        /// </summary>
        /// <param name="parameter">A parameter of the action.</param>
        private async void GetUsers(object parameter)
        {
            // The finally resets IsGettingUsers even when GetUsersAsync throws, so CanGetUsers
            // does not stay false after a failed request.
            try
            {
                // Indicate I am getting user names from Noon.
                this.IsGettingUsers = true;

                // Perform the action.
                IDictionary<string, byte[]> names = await this.parent.GetUsersAsync(true);
                // A null result stores nothing and leaves HasUsers false, so the command becomes
                // available again once IsGettingUsers clears and the user can retry.
                if (names != null)
                {
                    // Store the user names.
                    this.userNames.AddRange(names.Select(u => new UserViewModel(u.Key, u.Value)));
                    // Once true, CanGetUsers stays false, so AddRange runs at most once and names
                    // are never added twice.
                    this.HasUsers = true;

                    // This is done.
                    this.RaiseRequestClose(true);
                }
            }
            finally
            {
                // Indicate I am no longer getting user names from Noon.
                this.IsGettingUsers = false;
            }
        }

        /// <summary>
        /// Determines if the <see cref="GetUsers(object)"/> action can be performed.
        /// </summary>
        /// <param name="parameter">A parameter of the action.</param>
        /// <returns><c>true</c> if the action can be performed, or <c>false</c> if not.</returns>
        private bool CanGetUsers(object parameter)
        {
            // Both checks block a second request while one is awaited and any request after names
            // were stored.
            return !this.HasUsers && !this.IsGettingUsers;
        }

        #endregion
    }
}
