/*
 * Drives the admin login screen. The view supplies the password as DPAPI-protected bytes, and the
 * validate command turns them into a read-only SecureString, asks NoonViewModel whether it is the
 * admin password, and maps the three possible answers onto the flag properties. While a check
 * runs, IsValidatingLogin stays true and the command is disabled. After each wrong password the
 * check waits one second longer than the last before it finishes. A correct password raises the
 * close request, and other view models call GetSecurePassword to get the logged-in password for
 * later admin calls.
 */
using System;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Noon.Engine.Extensions;

namespace Jalbebex.Ttg.Noon.Actions
{
	public sealed class LoginViewModel : ViewModelBase
	{
		private readonly NoonViewModel noonViewModel;
		private bool isInvalidLogin;
		private bool isLoginFailure;
		/// <summary>
		/// Counts wrong passwords for this instance. Nothing here resets it, not even ResetState,
		/// so the delay keeps growing.
		/// </summary>
		private int validateLoginAttempts;
		private ICommand validateLoginCommand;
		private bool isValidatingLogin;
		private byte[] protectedPassword;

		public LoginViewModel(NoonViewModel noonViewModel)
		{
			this.noonViewModel = noonViewModel;
		}

		#region Properties

		public bool IsValidatingLogin
		{
			get => isValidatingLogin;
			// Besides notifying, the setter re-queries the command's CanExecute, so the command is
			// disabled during a check and enabled again afterwards.
			private set
			{
				if (isValidatingLogin != value)
				{
					isValidatingLogin = value;
					RaisePropertyChanged(nameof(IsValidatingLogin));
					((RelayCommand)ValidateLoginCommand).RaiseCanExecuteChanged();
				}
			}
		}

		/// <summary>
		/// The bytes must be protected with ProtectedData under the current user and the same fixed
		/// entropy that GetSecurePassword uses, not with the entropy-free Protect extension, or
		/// unprotecting throws. A null value disables the validate command.
		/// </summary>
		public byte[] ProtectedPassword
		{
			get => protectedPassword;
			set
			{
				if (protectedPassword != value)
				{
					protectedPassword = value;
					RaisePropertyChanged(nameof(ProtectedPassword));
					((RelayCommand)ValidateLoginCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public bool IsInvalidLogin
		{
			get => isInvalidLogin;
			private set
			{
				if (isInvalidLogin != value)
				{
					isInvalidLogin = value;
					RaisePropertyChanged(nameof(IsInvalidLogin));
				}
			}
		}

		public bool IsLoginFailure
		{
			get => isLoginFailure;
			private set
			{
				if (isLoginFailure != value)
				{
					isLoginFailure = value;
					RaisePropertyChanged(nameof(IsLoginFailure));
				}
			}
		}

		public int ValidateLoginAttempts
		{
			get => validateLoginAttempts;
			private set
			{
				if (validateLoginAttempts != value)
				{
					validateLoginAttempts = value;
					RaisePropertyChanged(nameof(ValidateLoginAttempts));
				}
			}
		}

		/// <summary>
		/// Created on first access. The setters above cast it to RelayCommand, which works because
		/// it is only built here.
		/// </summary>
		public ICommand ValidateLoginCommand => validateLoginCommand ?? (validateLoginCommand = new RelayCommand(ValidateLogin, CanValidateLogin));

		#endregion

		#region Methods

		public SecureString GetSecurePassword()
		{
			var securePassword = new SecureString();
			// Has to match the entropy used when ProtectedPassword was produced.
			byte[] entropy = Encoding.UTF8.GetBytes("Mr. Fusion");

			byte[] unprotectedUtf8Password = System.Security.Cryptography.ProtectedData.Unprotect(
				ProtectedPassword,
				entropy,
				System.Security.Cryptography.DataProtectionScope.CurrentUser);

			string unprotectedPassword = Encoding.UTF8.GetString(unprotectedUtf8Password);

			for (int i = 0; i < unprotectedPassword.Length; i++)
			{
				var c = unprotectedPassword[i];
				securePassword.AppendChar(c);
			}

			// Each call builds a new instance, which ValidateLogin disposes through its using
			// block.
			securePassword.MakeReadOnly();

			return securePassword;
		}

		public void ResetState()
		{
			IsInvalidLogin = false;
			IsLoginFailure = false;
		}

		private async void ValidateLogin(object parameter)
		{
			// When invoked from a key binding, only the Return key triggers validation; any other
			// parameter, including null, validates at once.
			if (parameter is System.Windows.Input.KeyEventArgs args)
			{
				if (args.Key != Key.Return)
				{
					return;
				}
			}

			try
			{
				IsValidatingLogin = true;

				using (var password = GetSecurePassword())
				{
					bool? isValidatePassword = await noonViewModel.IsValidAdminPasswordAsync(password);

					if (isValidatePassword == null)
					{
						// Something wrong when trying loading the admin ttg...
						IsInvalidLogin = false;
						IsLoginFailure = true;
					}
					else if (isValidatePassword == false)
					{
						// Invalid password.
						IsInvalidLogin = true;
						IsLoginFailure = false;

						ValidateLoginAttempts += 1;

						// Anti bruteforce protection.
						await Task.Run(() =>
						{
							// Runs on a pool thread so the UI stays responsive while
							// IsValidatingLogin remains true. For example, the third wrong
							// password keeps the command disabled for 3000 ms.
							Thread.Sleep(ValidateLoginAttempts * 1000);
						});
					}
					else
					{
						// Login successfull.
						RaiseRequestClose(null);
					}
				}
			}
			finally
			{
				// Runs even if unprotecting or the check throws, so the command is never left
				// disabled.
				IsValidatingLogin = false;
			}
		}

		private bool CanValidateLogin(object parameter)
		{
			return !IsValidatingLogin && ProtectedPassword != null;
		}

		#endregion
	}
}
