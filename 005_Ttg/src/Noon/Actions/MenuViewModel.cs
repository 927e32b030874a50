/*
 * Backs the admin menu: it opens account management through the parent AdminViewModel and runs the
 * admin password change. The change first shows an unlock dialog. On confirmation it passes the
 * current password from the parent's LoginViewModel and the new one from the dialog to
 * NoonViewModel. A true result triggers the parent's logout command, which this class exposes as
 * its own, and IsChangingPassword disables the change command for the whole flow.
 */
using System.Security;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.Dialogs;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Noon.Activities;

namespace Jalbebex.Ttg.Noon.Actions
{
	public sealed class MenuViewModel : ViewModelBase
	{
		private readonly NoonViewModel noonViewModel;
		private readonly AdminViewModel parent;
		private ICommand showManageAccountsCommand;
		private ICommand showChangeAdminPasswordCommand;
		private bool isChangingPassword;

		public MenuViewModel(AdminViewModel parent, NoonViewModel noonViewModel)
		{
			this.parent = parent;
			this.noonViewModel = noonViewModel;

			// Shares the parent's command instance instead of wrapping it, so both trigger the
			// same logout.
			LogoutCommand = parent.LogoutCommand;
		}

		#region Properties

		public ICommand LogoutCommand { get; private set; }

		public bool IsChangingPassword
		{
			get => isChangingPassword;
			private set
			{
				if (isChangingPassword != value)
				{
					isChangingPassword = value;
					RaisePropertyChanged(nameof(IsChangingPassword));
					((RelayCommand)ShowChangeAdminPasswordCommand).RaiseCanExecuteChanged();
				}
			}
		}

		#endregion

		#region Commands

		public ICommand ShowManageAccountsCommand => showManageAccountsCommand ?? (showManageAccountsCommand = new RelayCommand(ShowManageAccounts));

		public ICommand ShowChangeAdminPasswordCommand => showChangeAdminPasswordCommand ?? (showChangeAdminPasswordCommand = new RelayCommand(ShowChangeAdminPassword, CanShowChangeAdminPassword));

		private void ShowManageAccounts(object parameter)
		{
			parent.ShowManageAccounts();
		}

		private async void ShowChangeAdminPassword(object parameter)
		{
			try
			{
				IsChangingPassword = true;

				var viewModel = new Ttg.Dialogs.ViewModels.NoonUnlockSchoolViewModel(true);
				var view = new Ttg.Dialogs.Views.NoonUnlockSchoolView();

				// Declining the dialog ends the flow with no password change.
				if (await ChildDialog.ShowAsync(viewModel, view, "Durchführen", "Nicht durchführen"))
				{
					bool? result = await noonViewModel.ChangeAdminPasswordAsync(parent.LoginViewModel.GetSecurePassword(), GetSecurePassword(viewModel.AdminPassword), true);

					if (result == true)
					{
						// On success the parent's logout runs; at this point the login view model
						// still holds the old password.
						LogoutCommand.Execute(null);
					}
				}
			}
			finally
			{
				IsChangingPassword = false;
			}
		}

		private bool CanShowChangeAdminPassword(object parameter)
		{
			return !IsChangingPassword;
		}

		/// <summary>
		/// Copies the plain text into a new read-only SecureString; a null passwordText would throw
		/// in the foreach.
		/// </summary>
		private SecureString GetSecurePassword(string passwordText)
		{
			var securePassword = new SecureString();

			foreach (var c in passwordText)
			{
				securePassword.AppendChar(c);
			}

			securePassword.MakeReadOnly();

			return securePassword;
		}

		#endregion
	}
}
