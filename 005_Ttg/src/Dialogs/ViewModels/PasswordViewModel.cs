/*
 * Drives the dialog that sets, changes or removes the access password for the given path, with all
 * checks and storage done through AccessPassword. HasPassword is read once in the constructor and
 * decides which inputs the commands require. The three password strings arrive through bindings. A
 * successful change or removal shows a notice and restarts the application, so HasPassword is not
 * refreshed afterwards.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using System.Windows;
using System.Windows.Input;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	public class PasswordViewModel : ViewModelBase
	{
		/******************************************************************/

		private const string PasswordHint = "Achten Sie bei der Eingabe der Passwörter auf die Groß- und Kleinschreibung. Versichern Sie sich, dass nicht ausversehen die Feststelltaste gedrückt ist.";
		
		private string path;

		private string currentPassword;
		private string newPassword;
		private string confirmPassword;

		private ICommand changePasswordCommand;
		private ICommand removePasswordCommand;

		/******************************************************************/

		public PasswordViewModel(string path)
		{
			this.path = path;
			// Read only here; after a successful change the application restarts instead of
			// updating this flag.
			HasPassword = AccessPassword.IsSet(this.path);
		}

		/******************************************************************/

		public bool HasPassword { get; private set; }

		/******************************************************************/

		public string CurrentPassword
		{
			get { return currentPassword; }
			set
			{
				if (currentPassword != value)
				{
					currentPassword = value;
					RaisePropertyChanged("CurrentPassword");
				}
			}
		}

		/******************************************************************/

		public string NewPassword
		{
			get { return newPassword; }
			set
			{
				if (newPassword != value)
				{
					newPassword = value;
					RaisePropertyChanged("NewPassword");
				}
			}
		}

		/******************************************************************/

		public string ConfirmPassword
		{
			get { return confirmPassword; }
			set
			{
				if (confirmPassword != value)
				{
					confirmPassword = value;
					RaisePropertyChanged("ConfirmPassword");
				}
			}
		}

		/******************************************************************/
		
		public ICommand ChangePasswordCommand
		{
			get { return changePasswordCommand ?? (changePasswordCommand = new RelayCommand(ChangePassword, CanChangePassword)); }
		}

		/******************************************************************/

		public ICommand RemovePasswordCommand
		{
			get { return removePasswordCommand ?? (removePasswordCommand = new RelayCommand(RemovePassword, CanRemovePassword)); }
		}

		/******************************************************************/

		private void ChangePassword(object parameter)
		{
			// Ordinal comparison, so the confirmation must match exactly, including case.
			if (NewPassword == ConfirmPassword)
			{
				if (HasPassword)
				{
					// With an existing password the user confirms first, and the current password
					// is passed to Set; a false result is reported as a wrong current password.
					var result = Dialog.ShowProtection("Passwortänderung", string.Empty, "Ändern", "Nicht ändern");

					if (result == DialogResult.Positive)
					{
						if (AccessPassword.Set(path, NewPassword, CurrentPassword))
						{
							Dialog.ShowInfo("Das Passwort wurde erfolgreich geändert", "Die Anwendung wird nun neu gestartet.", "Ok", false);
							(Application.Current as JalbebexApplication).Restart();
						}
						else
						{
							Dialog.ShowStop("Das aktuelle Passwort ist falsch", PasswordHint);
						}
					}
				}else
				{
					// No password exists yet, so null is passed as the current password.
					AccessPassword.Set(path, NewPassword, null);
					Dialog.ShowInfo("Das Passwort wurde erfolgreich geändert", "Die Anwendung wird nun neu gestartet.", "Ok", false);
					(Application.Current as JalbebexApplication).Restart();
				}
			}else
			{
				Dialog.ShowStop("Das neue Passwort und dessen Bestätigung stimmen nicht überein", PasswordHint);
			}
		}

		private bool CanChangePassword(object parameter)
		{
			// The current password is needed only when one is already set; the new password and
			// its confirmation must both be non-blank. Example: with no password set, New "a" and
			// Confirm "b" enable the command, and the mismatch is reported when it runs.
			return (!string.IsNullOrWhiteSpace(CurrentPassword) || !HasPassword) && 
				   !string.IsNullOrWhiteSpace(NewPassword) && 
				   !string.IsNullOrWhiteSpace(ConfirmPassword);
		}

		private void RemovePassword(object parameter)
		{
			// Unset returning false is reported as a wrong current password.
			if (AccessPassword.Unset(path, CurrentPassword))
			{
				Dialog.ShowInfo("Das Passwort wurde entfernt", "Die Anwendung wird nun neu gestartet.", "Ok", false);
				(Application.Current as JalbebexApplication).Restart();
			}
			else
			{
				Dialog.ShowStop("Das aktuelle Passwort ist falsch", PasswordHint);
			}
		}

		private bool CanRemovePassword(object parameter)
		{
			// Removal needs an existing password and an entered current one.
			return HasPassword && !string.IsNullOrWhiteSpace(CurrentPassword);
		}

		/******************************************************************/
	}
}
