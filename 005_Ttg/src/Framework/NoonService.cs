/*
 * Connects the app to the Teamwork server. It locates the local identity file, unlocks the school,
 * loads or creates an account, and turns server failures into messages. Each server call runs
 * between MainWindow.BeginProgress and EndProgress, with EndProgress in a finally block so the
 * progress display also closes on exceptions and before each dialog. Any non-success response goes
 * through HandleFailure, which logs the exception. It then shows a message for a known server
 * error code, or a general one.
 */
using System.Threading.Tasks;

#region Jalbebex.Ttg (9)

#region Jalbebex.Ttg.Dialogs (2)

using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;

#endregion Jalbebex.Ttg.Dialogs

#region Jalbebex.Ttg.Engine (5)

using Jalbebex.Ttg.Engine.Dialogs;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;

using Jalbebex.Ttg.Noon.Engine;
using Jalbebex.Ttg.Noon.Engine.Core;

#endregion Jalbebex.Ttg.Engine

#endregion Jalbebex.Ttg

namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Provides access to Teamwork related information.
	/// </summary>
	public static class NoonService
	{
		#region Methods (5)

		// Public methods (4) 

		/// <summary>
		/// Gets the path of the Teamwork identity file.
		/// </summary>
		public static string GetIdentityPath()
		{
			// Portable installs keep the identity under Folder.Root; others use the local
			// application data folder.
			string folderPath = Folder.IsPortable ? Folder.Root : Folder.LocalAppData;
			return System.IO.Path.Combine(folderPath, "Teamwork.Identity");
		}

		/// <summary>
		/// Unlocks the current school for Teamwork.
		/// </summary>
		public static async Task<bool> UnlockSchoolAsync(string schoolNumber, string registrationKey)
		{
			var noonServer = new NoonServer();
			try
			{
				MainWindow.BeginProgress("Die Freischaltung wird überprüft...");
				var unlockResponse = await noonServer.IsSchoolUnlockedAsync(schoolNumber, registrationKey);
				// Any non-success code stops the process after a message, so no dialog is shown.
				if (unlockResponse.Code != Jalbebex.Ttg.Noon.Engine.Core.NoonServerResponseCode.Success)
				{
					HandleFailure(unlockResponse);
					return false;
				}
				// An already unlocked school returns at once; otherwise the finally closes the
				// progress display and the admin password dialog follows.
				if (unlockResponse.Result)
					return true;
			}
			finally
			{
				MainWindow.EndProgress();
			}

			var viewModel = new NoonUnlockSchoolViewModel(isPasswordChangingMode: false);
			var view = new NoonUnlockSchoolView();
			// A false result from the dialog skips the server call and returns false.
			if (await ChildDialog.ShowAsync(viewModel, view, "Freischalten", "Nicht freischalten"))
			{
				try
				{
					MainWindow.BeginProgress("Ihre Schule wird freigeschaltet...");
					var unlockResponse = await noonServer.UnlockSchoolAsync(schoolNumber, registrationKey, viewModel.AdminPassword);
					if (unlockResponse.Code != Jalbebex.Ttg.Noon.Engine.Core.NoonServerResponseCode.Success)
					{
						HandleFailure(unlockResponse);
						return false;
					}
					return unlockResponse.Result;
				}
				finally
				{
					MainWindow.EndProgress();
				}
			}
			return false;
		}

		/// <summary>
		/// Loads or creates a Teamwork account from the given school number and registration key.
		/// </summary>
		public static async Task<NoonPrivateIdentity> LoadOrCreateAccountAsync(string schoolNumber, string registrationKey)
		{
			string identityPath = GetIdentityPath();
			var noonServer = new NoonServer();
			// An existing identity is reused only if the server still accepts its public key.
			if (System.IO.File.Exists(identityPath))
			{
				try
				{
					MainWindow.BeginProgress("Ein vorhandenes Konto wird gesucht...");
					var identity = NoonPrivateIdentity.LoadFromFile(identityPath);
					var publicKeyResponse = await noonServer.IsValidPublicKeyAsync(schoolNumber, registrationKey, identity.GetPublicBlob());
					if (publicKeyResponse.Code != NoonServerResponseCode.Success)
					{
						HandleFailure(publicKeyResponse);
						return null;
					}
					if (publicKeyResponse.Result)
						return identity;
					// A rejected identity file is removed, so the creation dialog below starts
					// from scratch.
					System.IO.File.Delete(identityPath);
				}
				finally
				{
					MainWindow.EndProgress();
				}
			}

			var viewModel = new NoonCreateAccountViewModel();
			var view = new NoonCreateAccountView();
			if (await ChildDialog.ShowAsync(viewModel, view, "Erstellen", "Nicht erstellen"))
			{
				try
				{
					MainWindow.BeginProgress("Das Konto wird erstellt...");
					string accountName = viewModel.AccountName;
					// The new identity is created at identityPath before the server knows of it,
					// which is why a failed registration deletes the file again.
					var innerIdentity = await Task.Run(() => NoonPrivateIdentity.CreateNewAsync(identityPath));
					var createAccountResponse = await Task.Run(() => noonServer.CreateAccountAsync(schoolNumber, registrationKey, accountName, innerIdentity.GetPublicBlob()));
					if (createAccountResponse.Code != NoonServerResponseCode.Success)
					{
						// Make sure not to create orphaned identity files when they cannot be registered in Teamwork
						System.IO.File.Delete(identityPath);
						innerIdentity = null;
						HandleFailure(createAccountResponse);
						// Auto-handle error -1001 which indicates an existing account by pretending that the identity was loaded, not created
						if (createAccountResponse.Code == NoonServerResponseCode.InternalError && createAccountResponse.Exception.ToString().Contains("Code: -1001"))
						{
							MainWindow.EndProgress();
							innerIdentity = await LoadOrCreateAccountAsync(schoolNumber, registrationKey);
						}
					}
					return innerIdentity;
				}
				finally
				{
					MainWindow.EndProgress();
				}
			}
			return null;
		}

		/// <summary>
		/// Handles the given failure by showing a suitable message.
		/// </summary>
		public static void HandleFailure<T>(NoonServerResponse<T> response)
		{
			// The exception is logged before any message is shown.
			if (response.Exception != null)
				Engine.Core.Event.LogException(response.Exception, true);
			switch (response.Code)
			{
				case NoonServerResponseCode.UnknownError:
					Engine.UI.Dialog.ShowError("Bei der Verbindung zum Teamwork-Server ist ein unbekannter Fehler ist aufgetreten.\n\nBitte prüfen Sie Ihre Internetverbindung und achten Sie darauf, dass TLH to Go von keiner Firewall blockiert wird. Versuchen Sie es anschließend erneut.");
					break;
				case NoonServerResponseCode.ServiceUnavailable:
					Engine.UI.Dialog.ShowError("Der Teamwork-Server ist zur Zeit nicht erreichbar.\n\nBitte versuchen Sie es später erneut.");
					break;
				case NoonServerResponseCode.BadRequest:
					Engine.UI.Dialog.ShowError("Die Anfrage an den Teamwork-Server ist ungültig.");
					break;
				case NoonServerResponseCode.BadResponse:
					Engine.UI.Dialog.ShowError("Die Antwort vom Teamwork-Server ist ungültig.");
					break;
				case NoonServerResponseCode.InternalError:
					// Scans the exception message line by line for "Code: <number>"; the line
					// "Code: -102" yields -102. A handled code ends the method without the general
					// message, and a null exception gives no lines.
					foreach (string line in response.Exception?.Message.Split('\n') ?? new string[] { })
					{
						int code;
						if (line.StartsWith("Code: ") && int.TryParse(line.Substring(6).TrimEnd(), out code))
						{
							if (HandleSpecificError(code))
								return;
						}
					}
					Engine.UI.Dialog.ShowError("Ein Fehler ist aufgetreten.\n\nMeldung:\n" + response.Exception?.Message);
					break;
				default:
					// Success and any other unlisted code reach this line and throw, so only
					// failed responses may be passed in.
					throw new Engine.IO.InvalidStateException("Unknown response code.");
			}
		}

		/// <summary>
		/// Tries to handle the given error code, if possible.
		/// </summary>
		private static bool HandleSpecificError(int errorCode)
		{
			// Returns true only for the four codes that have their own message; for any other code
			// the caller shows the message.
			switch (errorCode)
			{
				case -1001:
					Engine.UI.Dialog.ShowInfo("Teamwork-Konto existiert bereits", "Ein Teamwork-Konto mit dieser Bezeichnung existiert bereits. Bitte wählen Sie eine andere Bezeichnung.");
					return true;
				case -102:
					Engine.UI.Dialog.ShowInfo("Falsches Passwort", "Das von Ihnen eingegebene Passwort zur Verwaltung von Teamwork ist falsch.");
					return true;
				case -11:
					Engine.UI.Dialog.ShowInfo("Ungültiger Registrierungscode", "Der Registrierungscode ist ungültig. Bitte stellen Sie sicher, dass TLH to Go mit einem gültigen Registrierungscode freigeschaltet ist.");
					return true;
				case -10:
					Engine.UI.Dialog.ShowInfo("Keine Teamwork-Lizenz vorhanden", "Für Ihre Schule wurde keine gültige Lizenz für Teamwork gefunden.");
					return true;
			}
			return false;
		}

		#endregion Methods
	}
}
