/*
 * Collects the connection data for a MySQL server and tests whether a connection can be opened.
 * Server, port and database are persisted through Setting under keys of the form
 * "DanisServerViewModel.<Property>". The user name is persisted only when AllowSaveUserName is
 * set, and the password is never stored. The test can run in two ways. The command runs it and
 * reports success to the user. Proceed runs it silently and blocks the dialog when the password is
 * empty or the connection fails.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using System.Data;
	using System.Windows.Input;
	using MySql.Data.MySqlClient;
	using Jalbebex.Ttg.BusinessLogicLayer.Models;
	using Jalbebex.Ttg.Engine.Core;
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.Engine.Diagnostics;
	using Jalbebex.Ttg.Text.Resources;

	public sealed class DanisServerViewModel : ViewModelBase, IPersistent, IProceedControl
	{
		private string server;
		private string port;
		private string database;
		private string userName;
		private string password;
		private bool allowSaveUserName;
		private ICommand checkServerCommand;

		public string Server
		{
			get { return this.server; }
			set
			{
				if (this.server != value)
				{
					this.server = value;
					this.RaisePropertyChanged(nameof(this.Server));
				}
			}
		}

		public string Port
		{
			get { return this.port; }
			set
			{
				if (this.port != value)
				{
					this.port = value;
					this.RaisePropertyChanged(nameof(this.Port));
				}
			}
		}

		public string Database
		{
			get { return this.database; }
			set
			{
				if (this.database != value)
				{
					this.database = value;
					this.RaisePropertyChanged(nameof(this.Database));
				}
			}
		}

		public string UserName
		{
			get { return this.userName; }
			set
			{
				if (this.userName != value)
				{
					this.userName = value;
					this.RaisePropertyChanged(nameof(this.UserName));
				}
			}
		}

		public string Password
		{
			get { return this.password; }
			set
			{
				if (this.password != value)
				{
					this.password = value;
					this.RaisePropertyChanged(nameof(this.Password));
				}
			}
		}

		public bool AllowSaveUserName
		{
			get { return this.allowSaveUserName; }
			set
			{
				if (this.allowSaveUserName != value)
				{
					this.allowSaveUserName = value;
					this.RaisePropertyChanged(nameof(this.AllowSaveUserName));
				}
			}
		}
		/// <summary>
		/// Created on first access and cached. Running the command passes null to CheckServer so
		/// that a success message is shown, and it is enabled only while CanCheckServer returns
		/// true.
		/// </summary>
		public ICommand CheckServerCommand => this.checkServerCommand ?? (this.checkServerCommand = new RelayCommand(delegate { this.CheckServer(null); }, this.CanCheckServer));

		#region IProceedControl members

		/// <summary>
		/// Always true; the real gate is Proceed, which can still return false.
		/// </summary>
		public bool CanProceed => true;

		/// <summary>
		/// Treats a null parameter as a call from the command, and any other value as a silent
		/// check from Proceed.
		/// </summary>
		private bool CheckServer(object parameter)
		{
			var builder = new MySqlConnectionStringBuilder
			{
				Server = this.Server,
				Database = this.Database,
				UserID = this.UserName,
				Password = this.Password,
				SslMode = MySqlSslMode.Preferred
			};
			// The port is held as text, so it is passed to the builder through its keyword
			// indexer, which converts it.
			builder["Port"] = this.Port;

			using (var connection = new MySqlConnection(builder.ConnectionString))
			{
				try
				{
					// Only MySqlException is caught here; any other exception from opening the
					// connection propagates to the caller.
					connection.Open();
				}
				catch (MySqlException error)
				{
					Dialog.ShowError("Die Verbindung zum Server konnte nicht hergestellt werden", "Bitte überprüfen Sie die eingegebenen Daten und versuchen Sie es erneut.", error);
					return false;
				}
				finally
				{
					// On success the connection is opened and closed at once, because it exists
					// only to test whether the server can be reached.
					if (connection.State == ConnectionState.Open)
						connection.Close();
				}
			}

			if (parameter == null)
				Dialog.ShowInfo("Die Verbindung zum Server wurde erfolgreich hergestellt", null);

			return true;
		}

		private bool CanCheckServer(object parameter)
		{
			// Enables the check only when all five fields, including the password, hold non-blank
			// text.
			return !(string.IsNullOrWhiteSpace(this.Server) || string.IsNullOrWhiteSpace(this.Port) || string.IsNullOrWhiteSpace(this.Database) || string.IsNullOrWhiteSpace(this.UserName) || string.IsNullOrWhiteSpace(this.Password));
		}

		#endregion

		public bool Load()
		{
			this.Server = (string)Setting.Get(nameof(DanisServerViewModel) + "." + nameof(this.Server));
			// Falls back to "3306" when no port has been stored.
			this.Port = (string)Setting.Get(nameof(DanisServerViewModel) + "." + nameof(this.Port)) ?? "3306";
			this.Database = (string)Setting.Get(nameof(DanisServerViewModel) + "." + nameof(this.Database));

			this.AllowSaveUserName = (bool?)Setting.Get(nameof(DanisServerViewModel) + "." + nameof(this.AllowSaveUserName)) ?? false;

			// The user name is read back only when saving it was allowed; otherwise UserName keeps
			// its current value.
			if (this.AllowSaveUserName)
				this.UserName = (string)Setting.Get(nameof(DanisServerViewModel) + "." + nameof(this.UserName));

			return true;
		}

		public bool Save()
		{
			// Null values are skipped, so a value stored earlier stays in the settings.
			if (this.Server != null)
				Setting.Set(nameof(DanisServerViewModel) + "." + nameof(this.Server), this.Server);

			if (this.Port != null)
				Setting.Set(nameof(DanisServerViewModel) + "." + nameof(this.Port), this.Port);

			if (this.Database != null)
				Setting.Set(nameof(DanisServerViewModel) + "." + nameof(this.Database), this.Database);

			// Written every time, so turning the option off is remembered. A user name stored
			// earlier is kept, but Load will not read it back.
			Setting.Set(nameof(DanisServerViewModel) + "." + nameof(this.AllowSaveUserName), this.AllowSaveUserName);

			if (this.AllowSaveUserName && this.UserName != null)
				Setting.Set(nameof(DanisServerViewModel) + "." + nameof(this.UserName), this.UserName);

			return true;
		}

		#region Implementation of IProceedControl

		public bool Proceed()
		{
			// Catches an empty password before any connection attempt, because CanProceed does not
			// check it.
			if (string.IsNullOrEmpty(this.Password))
			{
				Dialog.ShowInfo("Bitte geben Sie das Datenbankpasswort ein", null);
				return false;
			}

			// Passes a non-null argument, so a successful check shows no message and a failed one
			// shows the error dialog and returns false.
			return this.CheckServer(this);
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Returns a message for a blank server, port, database or user name, and null when the
		/// property is valid; the password is not checked here.
		/// </summary>
		protected override string ValidateProperty(string propertyName)
		{
			if (propertyName == nameof(this.Server) && string.IsNullOrWhiteSpace(this.Server))
				return string.Format(Strings.ValueMustNotBeEmpty, "Server");
			if (propertyName == nameof(this.Port) && string.IsNullOrWhiteSpace(this.Port))
				return string.Format(Strings.ValueMustNotBeEmpty, "Port");
			if (propertyName == nameof(this.Database) && string.IsNullOrWhiteSpace(this.Database))
				return string.Format(Strings.ValueMustNotBeEmpty, "Datenbank");
			if (propertyName == nameof(this.UserName) && string.IsNullOrWhiteSpace(this.UserName))
				return string.Format(Strings.ValueMustNotBeEmpty, "Benutzername");

			return null;
		}

		#endregion
	}
}
