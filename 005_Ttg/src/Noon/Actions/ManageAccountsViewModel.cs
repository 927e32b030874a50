/*
 * Lists accounts so an admin can delete them one at a time. The list is a private
 * ObservableCollection filled once from a snapshot of NoonViewModel.Users and exposed read-only,
 * so only a successful delete changes it. Deleting reuses the password held by the parent's
 * LoginViewModel. While a delete runs, IsDeletingAccounts disables both the delete command and the
 * back-to-menu command.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;

namespace Jalbebex.Ttg.Noon.Actions
{
	public sealed class ManageAccountsViewModel : ViewModelBase
	{
		private readonly Activities.AdminViewModel parent;
		private readonly NoonViewModel noonViewModel;
		private readonly ObservableCollection<UserViewModel> accounts;
		private ICommand showMenuCommand;
		private ICommand deleteSelectedAccountCommand;
		private bool isDeletingAccounts;
		private UserViewModel selectedAccount;

		public ManageAccountsViewModel(Jalbebex.Ttg.Noon.Activities.AdminViewModel parent, NoonViewModel noonViewModel)
		{
			this.parent = parent;
			this.noonViewModel = noonViewModel;

			this.accounts = new ObservableCollection<UserViewModel>();
			// ToArray takes a snapshot, so later changes to Users do not show up here.
			this.accounts.Fill(noonViewModel.Users.ToArray());

			Accounts = new ReadOnlyObservableCollection<UserViewModel>(accounts);
		}

		#region Properties

		public ReadOnlyObservableCollection<UserViewModel> Accounts { get; private set; }

		public bool IsDeletingAccounts
		{
			get => isDeletingAccounts;
			// Re-queries both commands so neither can run while a deletion is pending.
			private set
			{
				if (isDeletingAccounts != value)
				{
					isDeletingAccounts = value;
					RaisePropertyChanged(nameof(IsDeletingAccounts));
					((RelayCommand)ShowMenuCommand).RaiseCanExecuteChanged();
					((RelayCommand)DeleteSelectedAccountCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public UserViewModel SelectedAccount
		{
			get => selectedAccount;
			set
			{
				if (selectedAccount != value)
				{
					selectedAccount = value;
					RaisePropertyChanged(nameof(SelectedAccount));
				}
			}
		}

		#endregion

		#region Commands

		public ICommand ShowMenuCommand => showMenuCommand ?? (showMenuCommand = new RelayCommand(ShowMenu, CanShowMenu));

		public ICommand DeleteSelectedAccountCommand => deleteSelectedAccountCommand ?? (deleteSelectedAccountCommand = new RelayCommand(DeleteSelectedAccount, CanDeleteSelectedAccount));

		private void ShowMenu(object parameter)
		{
			parent.ShowMenu();
		}

		private bool CanShowMenu(object parameter)
		{
			return !IsDeletingAccounts;
		}

		private async void DeleteSelectedAccount(object parameter)
		{
			try
			{
				IsDeletingAccounts = true;

				// The admin password is rebuilt from the protected login bytes and disposed when
				// the call returns.
				using (var password = parent.LoginViewModel.GetSecurePassword())
				{
					bool? result = await noonViewModel.DeleteAccountAsync(SelectedAccount.PublicKey, password, true);

					// A null or false result leaves the list untouched; only true removes the
					// entry and shows the info dialog about when other user lists refresh.
					if (result == true)
					{
						accounts.Remove(SelectedAccount);
						Dialog.ShowInfo("Der ausgewählte Benutzer wurde entfernt", "Die Benutzerliste in der Datenweitergabe wird erst beim Neustart des Programms oder bei einem Klick auf \"Auf neue Weitergabedateien prüfen\" aktualisiert.");
					}
				}
			}
			finally
			{
				IsDeletingAccounts = false;
			}
		}

		/// <summary>
		/// A selection is required because DeleteSelectedAccount reads SelectedAccount.PublicKey.
		/// </summary>
		private bool CanDeleteSelectedAccount(object parameter)
		{
			return !IsDeletingAccounts && SelectedAccount != null;
		}

		#endregion
	}
}
