/*
 * Runs a staged startup against a remote server: it checks service availability, the allowed
 * version range, the license, the school unlock and the local account identity, then loads the
 * other users, downloads encrypted files and shows the activity area. Continue walks the stages in
 * order. When a check fails it shows a stage view model whose RequestClose handler clears it and
 * calls Continue again at the following stage. Every server wrapper wraps its call in a progress
 * display and IsResponsePending, which gates closing and the check-files command. Favorites and
 * group colors are read from two files at construction and written back by Save. Downloaded files
 * are decrypted with a session key unwrapped by the local private identity, stored in Folder.Noon
 * and listed newest first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Noon.Activities;
using Jalbebex.Ttg.Noon.Engine.Core;
using Jalbebex.Ttg.Noon.Engine.Encryption;
using Jalbebex.Ttg.Noon.Stages;

namespace Jalbebex.Ttg.Noon {
	public class NoonViewModel : WorkspaceViewModel, IPersistent {
		#region Private Members


		/// <summary>
		/// Accounts other than the current one, as returned by GetUsersAsync, which leaves out the
		/// entry matching publicBlob. Fill replaces the whole contents, and Users exposes it
		/// read-only.
		/// </summary>
		private readonly ObservableCollection<UserViewModel> users;
		/// <summary>
		/// Decrypted files found in Folder.Noon, ordered by UploadDate descending. The activity
		/// area receives this same collection, so later refills show up there.
		/// </summary>
		protected readonly ObservableCollection<NoonFile> files;
		/// <summary>
		/// Titles read from the favorites file. They are only consulted when the user list is built
		/// during startup, where they set IsFavorite.
		/// </summary>
		private readonly List<string> favoriteUsers;
		/// <summary>
		/// Title-to-group numbers parsed from "title:number" lines. When a title appears twice, the
		/// first line wins because later duplicates are skipped.
		/// </summary>
		private readonly Dictionary<string, int> userColors;
		private ViewModelBase currentStageViewModel;

		/// <summary>
		/// Codes that HandleFailure looks for in InternalError messages, on lines of the form
		/// "Code: n". HandleSpecificError shows a dedicated dialog for each of them.
		/// </summary>
		private const int NoLicenseFound = -10;
		private const int InvalidRegistrationKey = -11;
		private const int BadAdminKey = -102;
		private const int AccountAlreadyExists = -1001;
		
		private bool isRunning;
		private bool isInitialized;
		private bool isResponsePending;

		/// <summary>
		/// Set by HasValidAccountAsync or CreateAccountAsync. GetUsersAsync compares every server
		/// key against it to find the current account, so one of those calls must have succeeded
		/// first.
		/// </summary>
		protected byte[] publicBlob;
		private string accountName;
		private ICommand startCommand;
		private ICommand checkFilesCommand;

		#endregion // Private Members

		#region Public Members

		/// <summary>
		/// Reads both persisted files synchronously. A missing file simply leaves its collection
		/// empty.
		/// </summary>
		public NoonViewModel( ) {
			noonServer = new NoonServer( );

			users = new ObservableCollection<UserViewModel>( );
			Users = new ReadOnlyObservableCollection<UserViewModel>( users );

			files = new ObservableCollection<NoonFile>( );
			Files = new ReadOnlyObservableCollection<NoonFile>( files );

			favoriteUsers = new List<string>( );
            userColors = new Dictionary<string, int>( );
            string favoritesFileName = Path.Combine( Folder.DynamicData, "Teamwork.Favorites" );

			string[] favorites = null;
			if (File.Exists( favoritesFileName ))
				favorites = File.ReadAllLines( favoritesFileName );
			// favorites is still null when the file is absent, and the fallback keeps AddRange
			// from receiving null.
			favoriteUsers.AddRange( favorites ?? new string[ 0 ] );

			string groupsFileName = Path.Combine( Folder.DynamicData, "Teamwork.Groups" );
            if (File.Exists( groupsFileName )) {
                foreach (string group in File.ReadAllLines( groupsFileName )) {
                    // A line such as "Anna:3" splits into ["Anna","3"] and stores Anna → 3. A line
                    // like "A:B:2" gives three parts, and "Anna:x" fails TryParse; both are
                    // skipped.
                    string[] values = group.Split( new[] { ':' }, StringSplitOptions.RemoveEmptyEntries );
                    int color;
                    if ((values.Length == 2) && Int32.TryParse( values[ 1 ], out color ) && !userColors.ContainsKey( values[ 0 ] ))
                        userColors.Add( values[ 0 ], color );
                }
            }
			
			Title = "Teamwork";
		}

		/// <summary>
		/// Swapped by Continue as stages advance and set to null by each RequestClose handler
		/// before the next stage starts.
		/// </summary>
		public ViewModelBase CurrentStageViewModel {
			get { return currentStageViewModel; }
			set {
				if (currentStageViewModel != value) {
					currentStageViewModel = value;
					RaisePropertyChanged( "CurrentStageViewModel" );
				}
			}
		}

		public bool IsInitialized {
			get { return isInitialized; }
			private set {
				if (isInitialized != value) {
					isInitialized = value;
					RaisePropertyChanged( "IsInitialized" );
				}
			}
		}

		/// <summary>
		/// Only Start sets this. CanCheckFiles depends on it, so the command's CanExecuteChanged is
		/// raised here. That requires CheckFilesCommand to be a RelayCommand.
		/// </summary>
		public bool IsRunning {
			get { return isRunning; }
			private set {
				if (isRunning != value) {
					isRunning = value;
					RaisePropertyChanged( "IsRunning" );
					((RelayCommand)CheckFilesCommand).RaiseCanExecuteChanged( );
				}
			}
		}

		/// <summary>
		/// A single bool rather than a count: each wrapper sets it true and then false in its
		/// finally. In CheckFiles it therefore drops to false after GetUsersAsync until
		/// DownloadFilesAsync sets it again.
		/// </summary>
		public bool IsResponsePending {
			get { return isResponsePending; }
			protected set {
				if (isResponsePending != value) {
					isResponsePending = value;
					RaisePropertyChanged( "IsResponsePending" );
					((RelayCommand)CheckFilesCommand).RaiseCanExecuteChanged( );
				}
			}
		}

		public string AccountName {
			get { return accountName; }
			private set {
				if (accountName != value) {
					accountName = value;
					RaisePropertyChanged( "AccountName" );
				}
			}
		}

		public ReadOnlyObservableCollection<UserViewModel> Users { get; private set; }
		public ReadOnlyObservableCollection<NoonFile> Files { get; private set; }
		
		public ICommand StartCommand {
			// Lazily created. CanStart permits it only while IsRunning is false.
			get { return startCommand ?? (startCommand = new RelayCommand( Start, CanStart )); }
		}

		public ICommand CheckFilesCommand {
			get { return checkFilesCommand ?? (checkFilesCommand = new RelayCommand( CheckFiles, CanCheckFiles )); }
		}

		/// <summary>
		/// Prevents closing the workspace while a server request is awaited.
		/// </summary>
		public override bool CanClose {
			get {
				return !IsResponsePending;
			}
		}

		/// <summary>
		/// Loads nothing itself; it only raises Loaded and always reports success.
		/// </summary>
		public bool Load( ) {
			RaiseLoaded( );

			return true;
		}
		
		public bool Save( ) {
			// Returns before writing when no users are loaded, so the stored favorites and groups
			// are not replaced with empty files.
			if (users.Count == 0)
				return true;
			File.WriteAllLines( Path.Combine( Folder.DynamicData, "Teamwork.Favorites" ), from u in Users where u.IsFavorite select u.Title );
            // Writes "title:group" lines in the format the constructor parses back into
            // userColors.
            File.WriteAllLines( Path.Combine( Folder.DynamicData, "Teamwork.Groups" ), from u in Users select u.Title + ":" + u.Group.ToString() );

            return true;
		}

        // Fehlertoleranz

        public static int HandleFailure<T>( NoonServerResponse<T> response ) {
            // Logs any attached exception, then shows a dialog matching the code. Any code not
            // listed in the switch, OK included, throws InvalidStateException, so call this only
            // for failed responses.
            if (response.Exception != null) {
                Event.LogException( response.Exception );
            }

            switch (response.Code) {
                case NoonServerResponseCode.UnknownError:
                    Dialog.ShowError( "Bei der Verbindung zum Teamwork-Server ist ein unbekannter Fehler aufgetreten.\n\nBitte prüfen Sie Ihre Internetverbindung und achten Sie darauf, dass TLH to Go von keiner Firewall blockiert wird. Versuchen Sie es anschließend erneut." );
                    break;
                case NoonServerResponseCode.ServiceUnavailable:
                    Dialog.ShowError( "Der Teamwork-Server wird zurzeit gewartet.\n\nBitte versuchen Sie es später erneut." );
                    break;
                case NoonServerResponseCode.BadRequest:
                    Dialog.ShowError( "Die Anfrage an den Teamwork-Server ist ungültig." );
                    break;
                case NoonServerResponseCode.BadResponse:
                    Dialog.ShowError( "Die Antwort vom Teamwork-Server ist ungültig." );
                    break;
                case NoonServerResponseCode.InternalError:
                    // For InternalError the exception message is scanned line by line. For
                    // example, a line "Code: -1001" parses to -1001, shows the account-exists
                    // dialog and returns -1001, which CreateAccountAsync tests for.
                    if (response.Exception != null) {
                        foreach (var line in response.Exception.Message.Split( '\n' )) {
                            int errorCode;
                            if (line.StartsWith( "Code: " ) &&
                                Int32.TryParse( line.Substring( "Code: ".Length ).TrimEnd(), out errorCode ) &&
                                HandleSpecificError( errorCode ))
                                return errorCode;
                        }
                        // Reached when no line carries a recognized code; the full message is
                        // shown instead of a specific dialog.
                        Dialog.ShowError( "Ein Fehler ist aufgetreten.\n\nMeldung:\n" + response.Exception.Message );
                    }
                    else Dialog.ShowError( "Ein unbekannter Fehler ist aufgetreten." );
                break;
                default:
                    throw new InvalidStateException( "Unknown response code." );
            }

            // Zero means a generic dialog was shown and no specific code was recognized.
            return 0;
        }

        /// <summary>
        /// Returns true only for the four known codes, after showing their dialog. Any other value
        /// returns false and shows nothing.
        /// </summary>
        private static bool HandleSpecificError( int errorCode ) {
            switch (errorCode) {
                case NoLicenseFound:
                    Dialog.ShowInfo( "Keine Teamwork-Lizenz vorhanden", "Für Ihre Schule wurde keine gültige Lizenz für Teamwork gefunden." );
                    return true;
                case InvalidRegistrationKey:
                    Dialog.ShowInfo( "Ungültiger Registrierungscode", "Der Registrierungscode ist ungültig. Bitte stellen Sie sicher, dass TLH to Go mit einem gültigen Registrierungscode freigeschaltet ist." );
                    return true;
                case BadAdminKey:
                    Dialog.ShowInfo( "Falsches Passwort", "Das von Ihnen eingegebene Passwort zur Verwaltung von Teamwork ist falsch." );
                    return true;
                case AccountAlreadyExists:
                    Dialog.ShowInfo( "Teamwork-Konto existiert bereits", "Ein Teamwork-Konto mit dieser Bezeichnung existiert bereits. Bitte wählen Sie eine andere Bezeichnung." );
                    return true;
            }

            return false;
        }

        #endregion Public Members
        
        #region Stages

        /// <summary>
        /// Each block reassigns stage to the next value, so control falls through the checks in
        /// order. Entering at a later stage skips all earlier checks. Any failing check installs
        /// its stage view model and returns. Only the service check catches exceptions.
        /// </summary>
        private async void Continue( Stage stage ) {
			if (stage == Stage.CheckServiceStatus) {
				bool? serviceAvailable;
				try {
					serviceAvailable = await IsServiceAvailableAsync( );
				}
				catch {
					var stageViewModel = new ServiceNotAvailableViewModel( this, null );
					stageViewModel.RequestClose += ServiceNotAvailableViewModelRequestClose;
					CurrentStageViewModel = stageViewModel;
					return;
				}

				// Both null (request failed) and false (service down) show the view;
				// GetValueOrDefault treats null as false.
				if (!serviceAvailable.GetValueOrDefault( )) {
					var stageViewModel = new ServiceNotAvailableViewModel( this, serviceAvailable );
					stageViewModel.RequestClose += ServiceNotAvailableViewModelRequestClose;
					CurrentStageViewModel = stageViewModel;
					return;
				}

				stage = Stage.CheckVersion;
			}

			if (stage == Stage.CheckVersion) {
				var versionRequirements = await GetVersionRequirementsAsync( );
				var validVersion = versionRequirements == null ? new bool?( ) : (versionRequirements.Item1 == new Version( 0, 0, 0, 0 ) || EntryAssembly.CurrentVersion >= versionRequirements.Item1) && (versionRequirements.Item2 == new Version( 0, 0, 0, 0 ) || EntryAssembly.CurrentVersion <= versionRequirements.Item2);
				if (!validVersion.GetValueOrDefault( )) {
					var stageViewModel = new InvalidVersionViewModel( this, validVersion );
					stageViewModel.RequestClose += InvalidVersionViewModelRequestClose;
					CurrentStageViewModel = stageViewModel;
					return;
				}

				stage = Stage.CheckLicense;
			}

            if (stage == Stage.CheckLicense) {
                var license = await HasLicenseAsync( );
                // A null tuple makes both values null. hasLicense then defaults to false and the
                // no-license view appears. A valid license with maxReached true also shows the
                // view.
                var hasLicense = license == null ? (bool?)null : license.Item1;
                var maxReached = license == null ? (bool?)null : license.Item2;
                if (!hasLicense.GetValueOrDefault( ) || maxReached.GetValueOrDefault( )) {
                    var stageViewModel = new NoLicenseViewModel( this, hasLicense, maxReached );
                    stageViewModel.RequestClose += NoLicenseViewModelRequestClose;
                    CurrentStageViewModel = stageViewModel;
                    return;
                }

                stage = Stage.CheckSchool;
            }

            if (stage == Stage.CheckSchool) {
                var schoolUnlocked = await IsSchoolUnlockedAsync( );
                if (!schoolUnlocked.GetValueOrDefault( )) {
                    var stageViewModel = new UnlockSchoolViewModel( this, schoolUnlocked );
                    stageViewModel.RequestClose += UnlockSchoolViewModelRequestClose;
                    CurrentStageViewModel = stageViewModel;
                    return;
                }

                stage = Stage.CheckAccount;
            }

            if (stage == Stage.CheckAccount) {
                var validAccount = await HasValidAccountAsync( );
                if (!validAccount.GetValueOrDefault( )) {
                    var stageViewModel = new CreateAccountViewModel( this, validAccount);
                    stageViewModel.RequestClose += CreateAccountViewModelRequestClose;
                    CurrentStageViewModel = stageViewModel;
                    return;
                }

                stage = Stage.GetUsers;
            }

            if (stage == Stage.GetUsers) {
				// This local shadows the field. It maps account name to public key bytes, and
				// this.users below is the field.
				var users = await GetUsersAsync( );
				if (users == null) {
					var stageViewModel = new GetUsersViewModel( this );
					stageViewModel.RequestClose += GetUsersViewModelRequestClose;
					CurrentStageViewModel = stageViewModel;
					return;
				}

				this.users.Fill( from u in users select new UserViewModel( u.Key, u.Value ) );
				foreach (var user in this.users) {
					if (favoriteUsers.Contains( user.Title ))
						user.IsFavorite = true;
                    // Accounts without a saved color fall back to Group_1.
                    user.Group = userColors.ContainsKey( user.Title ) ? userColors[ user.Title ] : (int)RecipientFolderGroup.Group_1;
				}

				stage = Stage.DownloadFiles;
			}

			if (stage == Stage.DownloadFiles) {
				// currentUser is assigned inside GetUsersAsync. LongTitle is preferred, and Title
				// is used when it is null.
				AccountName = currentUser.LongTitle ?? currentUser.Title;
				var success = await DownloadFilesAsync( );
				if (!success) {
					var stageViewModel = new DownloadFilesViewModel( this );
					stageViewModel.RequestClose += DownloadFilesViewModelRequestClose;
					CurrentStageViewModel = stageViewModel;
					return;
				}

				stage = Stage.Ready;
			}

			if (stage == Stage.Ready) {
				// Receives the mutable files collection, so later DownloadFilesAsync refills
				// appear in the activity area.
				var stageViewModel = new ActivityAreaViewModel( this, files );
				CurrentStageViewModel = stageViewModel;
				IsInitialized = true;
			}
		}

		/// <summary>
		/// Each handler detaches itself, clears the stage and resumes at the following stage.
		/// Closing a failure view therefore moves on rather than repeating the same check.
		/// </summary>
		private void ServiceNotAvailableViewModelRequestClose( object sender, CloseEventArgs args ) {
			((ServiceNotAvailableViewModel)sender).RequestClose -= ServiceNotAvailableViewModelRequestClose;
			CurrentStageViewModel = null;
			Continue( Stage.CheckVersion );
		}

		private void InvalidVersionViewModelRequestClose( object sender, CloseEventArgs args ) {
			((InvalidVersionViewModel)sender).RequestClose -= InvalidVersionViewModelRequestClose;
			CurrentStageViewModel = null;
            Continue( Stage.CheckLicense );
		}

        private void NoLicenseViewModelRequestClose( object sender, CloseEventArgs args ) {
            ((NoLicenseViewModel)sender).RequestClose -= NoLicenseViewModelRequestClose;
            CurrentStageViewModel = null;
            Continue( Stage.CheckSchool );
        }

        private void UnlockSchoolViewModelRequestClose( object sender, CloseEventArgs args ) {
			((UnlockSchoolViewModel)sender).RequestClose -= UnlockSchoolViewModelRequestClose;
			CurrentStageViewModel = null;
			Continue( Stage.CheckAccount );
        }

        private void CreateAccountViewModelRequestClose( object sender, CloseEventArgs args ) {
			((CreateAccountViewModel)sender).RequestClose -= CreateAccountViewModelRequestClose;
			CurrentStageViewModel = null;
			Continue( Stage.GetUsers );
		}

		/// <summary>
		/// Unlike the other handlers, this one first fills the user list from the stage view
		/// model's UserNames. It applies the same favorite and group rules as the GetUsers stage.
		/// </summary>
		private void GetUsersViewModelRequestClose( object sender, CloseEventArgs args ) {
			var stageViewModel = (GetUsersViewModel)sender;
			stageViewModel.RequestClose -= GetUsersViewModelRequestClose;
			CurrentStageViewModel = null;
			this.users.Fill( stageViewModel.UserNames );
			foreach (var user in users) {
				if (favoriteUsers.Contains( user.Title ))
					user.IsFavorite = true;
                user.Group = userColors.ContainsKey( user.Title ) ? userColors[ user.Title ] : (int)RecipientFolderGroup.Group_1;
			}
			Continue( Stage.DownloadFiles );
		}

		private void DownloadFilesViewModelRequestClose( object sender, CloseEventArgs args ) {
			((DownloadFilesViewModel)sender).RequestClose -= DownloadFilesViewModelRequestClose;
			CurrentStageViewModel = null;
			Continue( Stage.Ready );
		}

		#endregion // Stages

		#region NoonServer

		/// <summary>
		/// Single client instance used by every wrapper below.
		/// </summary>
		private readonly NoonServer noonServer;
		/// <summary>
		/// The account whose key equals publicBlob. It is kept out of users and supplies
		/// AccountName.
		/// </summary>
		protected UserViewModel currentUser;

		/// <summary>
		/// Shared wrapper pattern: start progress, set the pending flag, await and return Result
		/// only on OK, otherwise null. The finally block restores both even when the await throws.
		/// </summary>
		public virtual async Task<bool?> IsServiceAvailableAsync( ) {
			try {
				MainWindow.BeginProgress( "Die Verbindung zum Teamwork-Server wird überprüft...", 0 );
				IsResponsePending = true;
				var response = await noonServer.IsServiceAvailableAsync( );
				return response.Code == NoonServerResponseCode.OK ? response.Result : new bool?( );
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		/// <summary>
		/// Two sequential requests; if either fails the method returns null. Item1 is the minimum
		/// and Item2 the maximum version.
		/// </summary>
		public virtual async Task<Tuple<Version, Version>> GetVersionRequirementsAsync( ) {
			try {
				MainWindow.BeginProgress( "Die Voraussetzungen von Teamwork werden überprüft...", 0 );
				IsResponsePending = true;

				var response = await noonServer.GetMinimumRequiredVersionAsync( );
				if (response.Code != NoonServerResponseCode.OK)
					return null;

				var minVersion = response.Result;
				response = await noonServer.GetMaximumAllowedVersionAsync( );
				if (response.Code != NoonServerResponseCode.OK)
					return null;

				return new Tuple<Version, Version>( minVersion, response.Result );
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		public virtual async Task<Tuple<bool, bool>> HasLicenseAsync( ) {
			try {
				MainWindow.BeginProgress( "Die Teamwork-Lizenz wird überprüft...", 0 );
				IsResponsePending = true;

				// Settings that are missing or not strings become empty strings before they are
				// sent.
				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				License license = Jalbebex.Ttg.Framework.Registration.GetCurrentLicense();
				// True only when a current license exists and is an active subscription.
				var isMonthly = license != null && license.IsActiveSubscription;
				var response = await noonServer.HasLicenseAsync( schoolNumber, registrationKey, isMonthly );

				return response.Code == NoonServerResponseCode.OK ? response.Result : null;
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		public virtual async Task<bool?> IsSchoolUnlockedAsync( ) {
			try {
				MainWindow.BeginProgress( "Die Freischaltung wird überprüft...", 0 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				var response = await noonServer.IsSchoolUnlockedAsync( schoolNumber, registrationKey );

				return response.Code == NoonServerResponseCode.OK ? response.Result : new bool?( );
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		public virtual async Task<bool?> UnlockSchoolAsync( string adminPassword ) {
			try {
				MainWindow.BeginProgress( "Ihre Schule wird freigeschaltet...", 0 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				var response = await noonServer.UnlockSchoolAsync( schoolNumber, registrationKey, adminPassword );

				return response.Code == NoonServerResponseCode.OK ? response.Result : new bool?( );
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		/// <summary>
		/// Without an identity file it returns false immediately, with no progress display and no
		/// request. When the server rejects the stored key, the file is deleted, so the next start
		/// goes to account creation.
		/// </summary>
		public virtual async Task<bool?> HasValidAccountAsync( ) {
			string identityFileName = Jalbebex.Ttg.Framework.NoonService.GetIdentityPath( );
			if (!File.Exists( identityFileName ))
				return false;

			try {
				MainWindow.BeginProgress( "Das vorhandene Benutzerkonto wird überprüft...", 0 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				var identity = NoonPrivateIdentity.LoadFromFile( identityFileName );
				var publicBlob = identity.GetPublicBlob( );

				var response = await noonServer.IsValidPublicKeyAsync( schoolNumber, registrationKey, publicBlob );
				if (response.Code != NoonServerResponseCode.OK)
					return null;

				if (!response.Result) {
					File.Delete( identityFileName );
					return false;
				}

				this.publicBlob = publicBlob;
				return true;
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		/// <summary>
		/// Creates a new identity file before contacting the server. Returns false for
		/// AccountAlreadyExists so another name can be tried, null for other failures, and false
		/// after deleting the file when the server answers no.
		/// </summary>
		public virtual async Task<bool?> CreateAccountAsync( string accountName ) {
			string identityFileName = NoonService.GetIdentityPath( );

			try {
				MainWindow.BeginProgress( "Ein neues Benutzerkonto wird erstellt...", 0 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				var identity = await NoonPrivateIdentity.CreateNewAsync( identityFileName );
				var publicBlob = identity.GetPublicBlob( );
				var response = await noonServer.CreateAccountAsync( schoolNumber, registrationKey, accountName, publicBlob );
				if (response.Code != NoonServerResponseCode.OK) {
					if (HandleFailure( response ) == AccountAlreadyExists)
						return false;
					return null;
				}

				if (!response.Result) {
					File.Delete( identityFileName );
					return false;
				}

				this.publicBlob = publicBlob;
				return true;
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		/// <summary>
		/// The server result maps a base64 public key to an account name. The entry whose decoded
		/// key matches publicBlob becomes currentUser. The rest is returned as name → key bytes,
		/// and ToDictionary throws if two of those names are equal.
		/// </summary>
		public virtual async Task<IDictionary<string, byte[]>> GetUsersAsync( bool handleFailures = true ) {
			try {
				MainWindow.BeginProgress( "Die Benutzer Ihrer Schule werden ermittelt...", 0 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				var response = await noonServer.GetAccountsAsync( schoolNumber, registrationKey );
				if (response.Code != NoonServerResponseCode.OK) {
					if (handleFailures)
						HandleFailure( response );
					return null;
				}

				var pair = response.Result.FirstOrDefault( e => Convert.FromBase64String( e.Key ).SequenceEqual( publicBlob ) );
				// FirstOrDefault returns a default KeyValuePair when nothing matches, so a null
				// Key means the own account was not found.
				if (pair.Key == null) {
					Dialog.ShowInfo( "Ihr Teamwork-Konto existiert nicht mehr", "Ihr Konto wurde in der Verwaltung von Teamwork gelöscht. Beim nächsten Start von Teamwork können Sie ein neues Konto erstellen." );
					return null;
				}
				currentUser = new UserViewModel( pair.Value, Convert.FromBase64String( pair.Key ) );

				return (from e in response.Result where !Convert.FromBase64String( e.Key ).SequenceEqual( publicBlob ) select e).ToDictionary( k => k.Value, k => Convert.FromBase64String( k.Key ) );
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		/// <summary>
		/// Asks for the pending file count, then calls DownloadFirstFileAsync that many times.
		/// Every result entry holds sender public key, encrypted session key, upload time as ASCII
		/// digits, and encrypted data. These are written as
		/// "&lt;senderHash&gt;.&lt;time&gt;.ttgexp", so the same sender and time overwrite one
		/// file.
		/// </summary>
		public virtual async Task<bool> DownloadFilesAsync( bool handleFailures = true ) {
			try {
				MainWindow.BeginProgress( "Neue Weitergabedateien werden gesucht...", 0 );
				IsResponsePending = true;

				var identityPath = NoonService.GetIdentityPath( );
				var identity = NoonPrivateIdentity.LoadFromFile( identityPath );
				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;

				var fileCountReponse = await noonServer.GetFileCountAsync( schoolNumber, registrationKey, identity.GetPublicBlob( ) );
				if (fileCountReponse.Code != NoonServerResponseCode.OK) {
					if (handleFailures)
						HandleFailure( fileCountReponse );
					return false;
				}

				var fileCount = fileCountReponse.Result;
				for (int fileIndex = 0; fileIndex < fileCount; fileIndex++) {
					// Restarts the progress bar per file with a maximum of 100;
					// ShowDownloadProgress fills it in.
					MainWindow.BeginProgress( string.Format( "Datei {0} von {1} wird heruntergeladen...", fileIndex + 1, fileCount ), 100 );
					var downloadFileResponse = await noonServer.DownloadFirstFileAsync( schoolNumber, registrationKey, identity.GetPublicBlob( ), new Progress<int>( ShowDownloadProgress ) );

					if (downloadFileResponse.Code != NoonServerResponseCode.OK) {
						if (handleFailures)
							HandleFailure( downloadFileResponse );
						return false;
					}

					foreach (var publicKey in downloadFileResponse.Result.Keys) {
						var data = downloadFileResponse.Result[ publicKey ];
						byte[] senderPublicKey = data[ 0 ];
						var encryptedSessionKey = data[ 1 ];
						// int.Parse throws if the time bytes are not a plain integer.
						var uploadTime = int.Parse( Encoding.ASCII.GetString( data[ 2 ] ) );
						var encryptedData = data[ 3 ];

						// The session key is unwrapped with the private identity and then used for
						// AES decryption of the payload.
						var sessionKey = identity.Decrypt( encryptedSessionKey );
						var decryptedData = Cipher.AesDecrypt( encryptedData, sessionKey );

						var filePath = NoonFile.GetSenderHash( senderPublicKey ) + "." + uploadTime + ".ttgexp";
						File.WriteAllBytes( Path.Combine( Folder.Noon, filePath ), decryptedData );
					}
				}

				// Rescans the whole folder, so files from earlier sessions are listed along with
				// the new ones.
				var paths = Directory.GetFiles( Folder.Noon, "*.ttgexp" );
				files.Fill( (from f in paths select new NoonFile( this, f ) into f orderby f.UploadDate descending select f).ToArray( ) );
				return true;
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		/// <summary>
		/// Unlike the wrappers with a handleFailures flag, this one always shows the failure
		/// dialog.
		/// </summary>
		public virtual async Task<bool> UploadFileAsync( string path, Dictionary<byte[], byte[]> targetPublicAndSessionKeys ) {
			try {
				MainWindow.BeginProgress( "Die Daten werden weitergegeben...", 100 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				var identityPath = NoonService.GetIdentityPath( );
				var identity = NoonPrivateIdentity.LoadFromFile( identityPath );
				var response = await noonServer.UploadFileAsync( schoolNumber, registrationKey, identity.GetPublicBlob( ), targetPublicAndSessionKeys, path, new Progress<int>( ShowUploadProgress ) );
				if (response.Code != NoonServerResponseCode.OK) {
					HandleFailure( response );
					return false;
				}

				return response.Result;
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		private static void ShowUploadProgress( int value ) {
			// Invoke runs the update on the main window's dispatcher thread, whatever thread
			// reports progress.
			MainWindow.Instance.Dispatcher.Invoke( () => MainWindow.SetProgressValue( value ) );
		}

		private void ShowDownloadProgress( int value ) {
            MainWindow.Instance.Dispatcher.Invoke( () => MainWindow.SetProgressValue( value ) );
        }

		#endregion // NoonServer

		#region Account Administration
		
		/// <summary>
		/// Administration wrappers share one shape: null on any failed response, with the dialog
		/// shown only when handleFailures is true.
		/// </summary>
		public virtual async Task<bool?> IsValidAdminPasswordAsync( SecureString password, bool handleFailures = true ) {
			try {
				MainWindow.BeginProgress( "Das Administratorpasswort wird überprüft...", 0 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				var response = await noonServer.IsValidAdminPasswordAsync( schoolNumber, registrationKey, password );
				if (response.Code != NoonServerResponseCode.OK) {
					if (handleFailures)
						HandleFailure( response );
					return null;
				}
			
				return response.Result;
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		public virtual async Task<bool?> DeleteAccountAsync( byte[] publicKey, SecureString password, bool handleFailures = true ) {
			try {
				MainWindow.BeginProgress( "Der Benutzer wird gelöscht...", 0 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get("School.Number") as string ?? string.Empty;
				var registrationKey = Setting.Get("School.RegistrationKey") as string ?? string.Empty;
				var response = await noonServer.DeleteAccountAsync(schoolNumber, registrationKey, publicKey, password);
				if (response.Code != NoonServerResponseCode.OK) {
					if (handleFailures)
						HandleFailure( response );
					return null;
				}

				return response.Result;
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		public virtual async Task<bool?> ChangeAdminPasswordAsync( SecureString oldPassword, SecureString newPassword, bool handleFailures = true ) {
			try {
				MainWindow.BeginProgress( "Das Passwort wird geändert...", 0 );
				IsResponsePending = true;

				var schoolNumber = Setting.Get( "School.Number" ) as string ?? string.Empty;
				var registrationKey = Setting.Get( "School.RegistrationKey" ) as string ?? string.Empty;
				var response = await noonServer.ChangeAdminPasswordAsync( schoolNumber, registrationKey, oldPassword, newPassword );
				if (response.Code != NoonServerResponseCode.OK) {
					if (handleFailures)
						HandleFailure( response );
					return null;
				}

				return response.Result;
			}
			finally {
				IsResponsePending = false;
				MainWindow.EndProgress( );
			}
		}

		#endregion // Account Administration

		#region Commands

		private void Start( object parameter ) {
			// Refuses to run when the OS major version is below 6.
			if (Environment.OSVersion.Version.Major < 6) {
				var message = "Teamwork funktioniert nicht unter Windows XP, da für den Betrieb nötige Sicherheitsstandards nicht vorhanden sind.\r\n\r\nHinweis:\r\nWindows XP wird von Microsoft nicht mehr unterstützt, d.h. es gibt nicht einmal mehr notwendige Sicherheitsupdates. Um die Sicherheit Ihrer Daten zu gewährleisten, sollten Sie in Ihrem eigenen Interesse auf ein neueres Betriebssystem umsteigen.";
				Dialog.ShowInfo("Teamwork konnte nicht gestartet werden", message, "Schließen");
				return;
			}

            // Setting IsRunning first enables CheckFilesCommand and makes CanStart false before
            // the stages begin.
            IsRunning = true;
			Continue( Stage.CheckServiceStatus );
		}

		private bool CanStart( object parameter ) {
			return !IsRunning;
		}

		/// <summary>
		/// Refreshes the user list and downloads quietly, with handleFailures false. A single info
		/// dialog covers a failed download. A null user list leaves the current list untouched, but
		/// the download still runs.
		/// </summary>
		private async void CheckFiles( object parameter ) {
			try {
				MainWindow.BeginProgress( "Neue Weitergabedateien werden gesucht...", 0 );
				IsResponsePending = true;

				var users = await GetUsersAsync( false );
				if (users != null) {
					var userList = new List<UserViewModel>( );
					foreach (var pair in users) {
						// Favorite and group carry over by title from the previous list. New
						// titles get Group_1 and no favorite; favoriteUsers and userColors are not
						// consulted here.
						var previous = this.users.FirstOrDefault( u => u.Title == pair.Key );
						userList.Add( new UserViewModel( pair.Key, pair.Value ) {
							IsFavorite = previous != null && previous.IsFavorite,
							Group = previous != null ? previous.Group : (int)RecipientFolderGroup.Group_1
						} );
					}
					this.users.Fill( userList );

					//update user list in export activity 
					var activityAreaView = this.CurrentStageViewModel as ActivityAreaViewModel;
					// The export activity keeps its own user list, so it is refreshed when the
					// activity area is the current stage.
					if (activityAreaView != null)
						((ExportViewModel)activityAreaView.Activities.First( a => a is ExportViewModel )).UpdateUserList( userList );
				}
				
				bool success = await DownloadFilesAsync( false );
				if (success) {
					RaiseFilesChecked( );
				}
				else {
					Dialog.ShowInfo( "Die Prüfung auf neue Dateien ist fehlgeschlagen", "Auf den Teamwork-Server konnte nicht zugegriffen werden, bitte versuchen Sie es erneut. Sollte das Problem auch weiterhin bestehen, prüfe Sie bitte Ihre Internetverbindung sowie die Einstellungen Ihrer Firewall." );
				}
			}
			finally {
				MainWindow.EndProgress( );
				IsResponsePending = false;
			}
		}

		private bool CanCheckFiles( object parameter ) {
			// Also disabled while any listed file is still analyzing.
			return IsRunning && !IsResponsePending && !Files.Any( f => f.IsAnalyzing );
		}

		#endregion // Commands

        #region Events

        /// <summary>
        /// Public delegate fields rather than events, so outside code can assign or invoke them
        /// directly. Each raiser copies the field into a local before the null-conditional call.
        /// </summary>
        public EventHandler FilesChecked;
        private void RaiseFilesChecked( ) {
            EventHandler handler = FilesChecked;
            handler?.Invoke( this, EventArgs.Empty );
        }

        public EventHandler Loaded;
        private void RaiseLoaded( ) {
            EventHandler handler = Loaded;
            handler?.Invoke( this, EventArgs.Empty );
        }

        #endregion // Events

    }
}
