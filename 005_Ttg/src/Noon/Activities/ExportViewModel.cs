/*
 * Runs the screen that sends selected school data to other users. It builds a data selection from
 * school classes, students, subjects, text modules and report templates, and a sorted list of
 * recipient users. Saved selections and export options are read from an XML file named after the
 * class on construction and on Load, and are written back only after an upload succeeds.
 * StartExport checks the selection, may ask for confirmation, and builds the export package on a
 * worker thread. It then AES-encrypts the package with a new session key, encrypts that key once
 * per selected recipient, and passes the file and key map to the parent for upload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Linq;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Dialogs.ViewModels;
using System.Windows;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Noon.Details;
using Jalbebex.Ttg.Noon.Engine.Encryption;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Activities {
	/// <summary>
	/// Implements IPersistent: Load reloads the data and the stored selection, while Save writes
	/// nothing and returns true.
	/// </summary>
	public sealed class ExportViewModel : ActivityViewModel, Ttg.Engine.Core.IPersistent {

		/// <summary>
		/// DataSelection must exist before LoadSelection, which indexes Categories[0] and
		/// Categories[1]. The users must be filled in before LoadUserSelection, which matches
		/// stored titles against Users.
		/// </summary>
		public ExportViewModel(NoonViewModel parent, IEnumerable<UserViewModel> users) {
			this.parent = parent;

			Title = "Datenweitergabe";

			// Templates are gathered recursively from the dynamic template folder, .repx files
			// first and then .rtf files, and each is wrapped in a TemplateInfo.
			DataSelection = new DataSelectionViewModel(SchoolClass.Repository, Student.Repository, Subject.Repository, TextModule.Repository,
				Directory.GetFiles(Ttg.Engine.IO.Folder.DynamicTemplates, "*.repx", SearchOption.AllDirectories).Select(f => new TemplateInfo(f)).Concat(
				Directory.GetFiles(Ttg.Engine.IO.Folder.DynamicTemplates, "*.rtf", SearchOption.AllDirectories).Select(f => new TemplateInfo(f))
				));

			// Sorting on IsFavorite == false puts favorites first, since false sorts before true;
			// ties sort by group, then by title. For example, a favorite in group 2 comes before a
			// non-favorite in group 0.
			this.users = new ObservableCollection<UserViewModel>(
				users.OrderBy(u => u.IsFavorite == false).ThenBy(u => u.Group).ThenBy(u => u.Title).ToArray()
			);
			Users = new ReadOnlyObservableCollection<UserViewModel>(this.users);

			// Subscribing lets a change to IsFavorite re-sort the list through
			// UserPropertyChanged.
			foreach (var u in this.users) {
				u.PropertyChanged += UserPropertyChanged;
			}

			IsSelectAllVisible = true;

			LoadSelection();
			ShowSubjectsDetailViewModel();
		}

		private readonly ObservableCollection<UserViewModel> users;
		public DataSelectionViewModel DataSelection { get; private set; }
		public ReadOnlyObservableCollection<UserViewModel> Users { get; private set; }
		private NoonViewModel parent;

		private bool isSelectAllVisible;
		/// <summary>
		/// Drives the toggle in SelectOrUnselectUsers: true means the next call selects every user,
		/// false means it clears them all.
		/// </summary>
		public bool IsSelectAllVisible {
			get => isSelectAllVisible;
			private set {
				if (isSelectAllVisible != value) {
					isSelectAllVisible = value;
					RaisePropertyChanged(nameof(IsSelectAllVisible));
				}
			}
		}

		private bool isExportPictureEnabled;

		public bool IsExportPictureEnabled {
			get => isExportPictureEnabled;
			set {
				if (isExportPictureEnabled != value) {
					isExportPictureEnabled = value;
					RaisePropertyChanged(nameof(IsExportPictureEnabled));
				}
			}
		}

		private bool isExportNotesEnabled;
		public bool IsExportNotesEnabled {
			get => isExportNotesEnabled;
			set {
				if (isExportNotesEnabled != value) {
					isExportNotesEnabled = value;
					RaisePropertyChanged(nameof(IsExportNotesEnabled));
				}
			}
		}

		private bool isExportReportEnabled;

		public bool IsExportReportEnabled {
			get => isExportReportEnabled;
			set {
				if (isExportReportEnabled != value) {
					isExportReportEnabled = value;
					RaisePropertyChanged(nameof(IsExportReportEnabled));
				}
			}
		}

		private bool isExportDocumentationEnabled;
		public bool IsExportDocumentationEnabled {
			get => isExportDocumentationEnabled;
			set {
				if (isExportDocumentationEnabled != value) {
					isExportDocumentationEnabled = value;
					RaisePropertyChanged(nameof(IsExportDocumentationEnabled));
				}
			}
		}
		private bool isExportRecordEnabled;
		public bool IsExportRecordEnabled {
			get => isExportRecordEnabled;
			set {
				if (isExportRecordEnabled != value) {
					isExportRecordEnabled = value;
					RaisePropertyChanged(nameof(IsExportRecordEnabled));
				}
			}
		}

		private string exportNote;
		public string ExportNote {
			get => exportNote;
			set {
				if (exportNote != value) {
					exportNote = value;
					RaisePropertyChanged(nameof(ExportNote));
				}
			}
		}

		/// <summary>
		/// Derived from Users, so it is raised by hand in UpdateUserList, where the list contents
		/// change.
		/// </summary>
		public bool IsAnyTargetAvailable => Users.Count > 0;

		private ICommand selectOrUnselectUsersCommand;
		/// <summary>
		/// Created lazily. StartExport casts this backing field to RelayCommand, which works
		/// because StartExport only runs through this command.
		/// </summary>
		public ICommand SelectOrUnselectUsersCommand=> selectOrUnselectUsersCommand ?? (selectOrUnselectUsersCommand = new RelayCommand(SelectOrUnselectUsers));

		private ICommand startExportCommand;
		public ICommand StartExportCommand=> startExportCommand ?? (startExportCommand = new RelayCommand(StartExport, CanStartExport));

		public ICommand ShowSelectionCommand => CreateOrGetCommand(ShowSelection);

		/// <summary>
		/// Button numbers 1 to 5 map to group values 0 to 4. For example, SelectUsers1Command
		/// selects every user whose Group equals 0.
		/// </summary>
		public ICommand SelectUsers1Command => CreateOrGetCommand(p => SelectUsers(0));
		public ICommand UnselectUsers1Command => CreateOrGetCommand(p => UnselectUsers(0));
		public ICommand SelectUsers2Command => CreateOrGetCommand(p => SelectUsers(1));
		public ICommand UnselectUsers2Command => CreateOrGetCommand(p => UnselectUsers(1));
		public ICommand SelectUsers3Command => CreateOrGetCommand(p => SelectUsers(2));
		public ICommand UnselectUsers3Command => CreateOrGetCommand(p => UnselectUsers(2));
		public ICommand SelectUsers4Command => CreateOrGetCommand(p => SelectUsers(3));
		public ICommand UnselectUsers4Command => CreateOrGetCommand(p => UnselectUsers(3));
		public ICommand SelectUsers5Command => CreateOrGetCommand(p => SelectUsers(4));
		public ICommand UnselectUsers5Command => CreateOrGetCommand(p => UnselectUsers(4));

		private void SelectUsers(int group) {
			foreach (var u in Users) {
				if (u.Group == group)
					u.IsSelected = true;
			}
		}
		private void UnselectUsers(int group) {
			foreach (var u in Users) {
				if (u.Group == group)
					u.IsSelected = false;
			}
		}

		/// <summary>
		/// Opens or closes the Popup passed as the command parameter; any other parameter is
		/// ignored.
		/// </summary>
		private void ShowSelection(object parameter) {
			if (parameter is Popup p)
				p.IsOpen = !p.IsOpen;
		}

		/// <summary>
		/// Rebuilds the selection from the same repositories and template folders as the
		/// constructor, then reapplies the stored selection and the subject detail area. It always
		/// reports success.
		/// </summary>
		public bool Load() {
			DataSelection.Load(SchoolClass.Repository, Student.Repository, Subject.Repository, TextModule.Repository,
				Directory.GetFiles(Ttg.Engine.IO.Folder.DynamicTemplates, "*.repx", SearchOption.AllDirectories).Select(f => new TemplateInfo(f)).Concat(
				Directory.GetFiles(Ttg.Engine.IO.Folder.DynamicTemplates, "*.rtf", SearchOption.AllDirectories).Select(f => new TemplateInfo(f))
				));

			LoadSelection();
			ShowSubjectsDetailViewModel();
			return true;
		}

		/// <summary>
		/// Nothing is stored here; selections are saved only by SaveSelection, after a successful
		/// upload.
		/// </summary>
		public bool Save() {
			return true;
		}

		private void UserPropertyChanged(object sender, PropertyChangedEventArgs a) {
			if (a.PropertyName == "IsFavorite") {
				// ToArray takes the sorted copy before Fill changes this.users, so the sort never
				// reads a collection that is being changed. The sort keys match the constructor.
				this.users.Fill(this.users.OrderBy(u2 => u2.IsFavorite == false).ThenBy(u2 => u2.Group).ThenBy(u2 => u2.Title).ToArray());
			}
		}

		public void UpdateUserList(IEnumerable<UserViewModel> updatedUsers) {
			users.Fill(updatedUsers.OrderBy(u => u.IsFavorite == false).ThenBy(u => u.Group).ThenBy(u => u.Title).ToArray());
			foreach (var u in users) {
				// Removing the handler before adding it keeps a user who was already in the list
				// from being subscribed twice.
				u.PropertyChanged -= UserPropertyChanged;
				u.PropertyChanged += UserPropertyChanged;
			}
			RaisePropertyChanged(nameof(IsAnyTargetAvailable));
		}

		private void LoadSelection() {
			// The file is DynamicData/ExportViewModel.xml. If the file is missing or has no root,
			// the current selection and options stay as they are.
			string filePath = Path.Combine(Ttg.Engine.IO.Folder.DynamicData, GetType().Name + ".xml");
			if (File.Exists(filePath)) {

				var root = XDocument.Load(filePath).Root;
				if (root == null)
					return;

				// Categories are matched by position: index 0 holds school class groups and index
				// 1 holds rating groups, the same order SaveSelection uses. Restoring only sets
				// IsSelected to true and never clears existing selections.
				LoadCategorySelection(DataSelection.Categories[0], root, "SchoolClassSelections", "SchoolClassSelection");
				LoadCategorySelection(DataSelection.Categories[1], root, "RatingSelections", "RatingSelection");
				LoadUserSelection(root);

				var exportOptions = root.Element("ExportOptions");
				if (exportOptions != null) {
					// An option is switched on only when its attribute reads exactly "true"; any
					// other value leaves it off.
					IsExportDocumentationEnabled = (string)exportOptions.GetAttributeValue("isExportDocumentationEnabled") == "true";					
					IsExportRecordEnabled = (string)exportOptions.GetAttributeValue("isExportRecordEnabled") == "true";
					IsExportNotesEnabled = (string)exportOptions.GetAttributeValue("isExportNotesEnabled") == "true";					
					IsExportPictureEnabled = (string)exportOptions.GetAttributeValue("isExportPictureEnabled") == "true";
					IsExportReportEnabled = (string)exportOptions.GetAttributeValue("isExportReportEnabled") == "true";
				}
			}
		}
		private void SaveSelection() {
			// Overwrites the same file that LoadSelection reads, storing selected groups and users
			// by Title.
			string filePath = Path.Combine(Ttg.Engine.IO.Folder.DynamicData, GetType().Name + ".xml");
			var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
			var root = new XElement(GetType().Name);

			var schoolClassSelection = new XElement("SchoolClassSelections");
			foreach (var group in DataSelection.Categories[0].Groups) {
				if (group.IsSelected)
					schoolClassSelection.Add(new XElement("SchoolClassSelection", group.Title));
			}

			var ratingSelection = new XElement("RatingSelections");
			foreach (var group in DataSelection.Categories[1].Groups) {
				if (group.IsSelected)
					ratingSelection.Add(new XElement("RatingSelection", group.Title));
			}

			var userSelection = new XElement("UserSelections");
			foreach (var user in Users) {
				if (user.IsSelected)
					userSelection.Add(new XElement("UserSelection", user.Title));
			}

			var exportOptions = new XElement("ExportOptions");
			// LINQ to XML writes bool values as lowercase "true" or "false", which matches the
			// string comparison in LoadSelection.
			exportOptions.SetAttributeValue("isExportDocumentationEnabled", IsExportDocumentationEnabled);
			exportOptions.SetAttributeValue("isExportRecordEnabled", IsExportRecordEnabled);
			exportOptions.SetAttributeValue("isExportNotesEnabled", IsExportNotesEnabled);
			exportOptions.SetAttributeValue("isExportPictureEnabled", IsExportPictureEnabled);
			exportOptions.SetAttributeValue("isExportReportEnabled", IsExportReportEnabled);

			root.Add(schoolClassSelection);
			root.Add(ratingSelection);
			root.Add(userSelection);
			root.Add(exportOptions);

			document.Add(root);
			document.Save(filePath);
		}
		/// <summary>
		/// Restores the selection all or nothing: if any stored title is blank or matches no
		/// current group, nothing is selected. For example, with "5a" and "5b" stored and group
		/// "5b" now gone, neither group is selected. Titles are compared with a case-sensitive
		/// Equals.
		/// </summary>
		private void LoadCategorySelection(FilterCategory category, XElement root, string baseElementName, string elementName) {
			var baseElement = root.Element(baseElementName);
			if (baseElement != null) {
				var elements = baseElement.Elements(elementName);
				var selectedGroups = new List<FilterGroup>();
				foreach (var element in elements) {
					var title = element.Value;					
					if (string.IsNullOrWhiteSpace(title)) {						
						selectedGroups.Clear();
						break;
					}
					var group = category.Groups.FirstOrDefault(g => g.Title.Equals(title));
					if (group == null) {						
						selectedGroups.Clear();
						break;
					}
					selectedGroups.Add(group);
				}
				foreach (var group in selectedGroups) {
					group.IsSelected = true;
				}
			}
		}
		/// <summary>
		/// Unlike categories, a stored user that no longer exists is skipped and the other users
		/// are still restored. A blank title still throws away the whole user selection.
		/// </summary>
		private void LoadUserSelection(XElement root) {
			var baseElement = root.Element("UserSelections");
			if (baseElement != null) {
				var elements = baseElement.Elements("UserSelection");
				var selectedUsers = new List<UserViewModel>();
				foreach (var element in elements) {
					var title = element.Value;
					if (string.IsNullOrWhiteSpace(title)) {
						selectedUsers.Clear();
						break;
					}
					var user = Users.FirstOrDefault(u => u.Title.Equals(title));
					if (user != null) {
						selectedUsers.Add(user);
					}
				}
				foreach (var user in selectedUsers) {
					user.IsSelected = true;
				}
			}
		}

		/// <summary>
		/// Each call flips the mode. The first call, with IsSelectAllVisible true, selects everyone
		/// and sets it to false; the next call clears everyone.
		/// </summary>
		private void SelectOrUnselectUsers(object parameter) {
			foreach (var user in users) {
				user.IsSelected = IsSelectAllVisible;
			}
			IsSelectAllVisible = !IsSelectAllVisible;
		}

		private bool isExporting = false;

		/// <summary>
		/// Async void, so exceptions are not returned to the caller. The finally block runs on
		/// every exit, including the early validation returns that happen before BeginProgress.
		/// </summary>
		private async void StartExport(object parameter) {
			try {
				// The start command is disabled through CanStartExport until the finally block
				// resets this flag.
				isExporting = true;
				((RelayCommand)startExportCommand).RaiseCanExecuteChanged();

				// Counts selected elements across all categories; a total of zero stops the
				// export.
				if (DataSelection.Categories.Sum(c => c.TotalSelectedElementCount) == 0) {
					Dialog.ShowInfo("Bitte wählen Sie aus, welche Daten weitergegeben werden sollen");
					return;
				}

				if (!Users.Any(u => u.IsSelected)) {
					Dialog.ShowInfo("Bitte wählen Sie aus, an welche Benutzer die Daten weitergegeben werden sollen");
					return;
				}
				bool protection = false;
				// When the application flag is set and the license school number is not "4", a
				// confirmation lists the count and titles of the selected recipients. Any result
				// other than 0 cancels the export.
				if (Ttg.Engine.Core.JalbebexApplication.IsMark) {
					protection = true;
				}
				if (protection) {
					if(Framework.Registration.GetCurrentLicense()?.SchoolNumber != "4") {
						if (Dialog.ShowProtection($"Die Daten werden an {Users.Count(u => u.IsSelected)} Benutzer weitergegeben", $"Empfänger: {string.Join(", ", Users.Where(u => u.IsSelected).Select(u => u.Title))}"
						, "Trotzdem weitergeben", "Abbrechen") != 0)
							return;
					}
					

				}
				MainWindow.BeginProgress("Die Weitergabe der Daten wird vorbereitet...");

				// Serialization runs on a thread-pool thread through Task.Run, so the UI stays
				// responsive.
				var encryptedData = await CreateExportFileAsync();

				// The package is encrypted once with a session key. Only that key is encrypted per
				// recipient, so adding recipients does not re-encrypt the data.
				var sessionKey = Cipher.GenerateSessionKey();
				encryptedData = Cipher.AesEncrypt(encryptedData, sessionKey);

				// Writes to a fixed file name in the temp folder, replacing any earlier export.
				string filePath = Path.Combine(Ttg.Engine.IO.Folder.Temp, "Teamwork.ttgexp");
				File.WriteAllBytes(filePath, encryptedData);

				// Maps each recipient's public key to the session key encrypted for it. byte[]
				// keys use reference equality, so entries are told apart by array instance, not by
				// content.
				var recipients = new Dictionary<byte[], byte[]>();
				foreach (var user in Users) {
					if (user.IsSelected) {
						var publicKey = user.PublicKey;
						var noonIdentity = new Ttg.Noon.Engine.Core.NoonPublicIdentity(publicKey);
						var encryptedSessionKey = noonIdentity.Encrypt(sessionKey);
						recipients.Add(publicKey, encryptedSessionKey);
					}
				}

				// If the upload fails, the selection is not saved and no completion message is
				// shown.
				if (!await parent.UploadFileAsync(filePath, recipients))
					return;

				SaveSelection();

				Dialog.ShowInfo("Die Weitergabe der Daten ist abgeschlossen");
			}
			finally {
				MainWindow.EndProgress();
				isExporting = false;
				((RelayCommand)startExportCommand).RaiseCanExecuteChanged();
			}
		}

		private Task<byte[]> CreateExportFileAsync() {
			return Task.Run(() => {
				// Only the "Picture" and "Note" names depend on options; every other name is
				// exported. The Type argument is not used.
				Func<Type, string, bool> filter = (t, s) => {
					switch (s) {
						case "Picture":
							return IsExportPictureEnabled;
						case "Note":
							return IsExportNotesEnabled;
						default:
							return true;
					}
				};

				// Uses Distinct because one object reached through several selected groups is
				// collected once per group.
				var selectedBusinessObjects = GetSelectedBusinessObjects();

				var students = selectedBusinessObjects.OfType<Student>().Distinct().ToList();
				var subjects = selectedBusinessObjects.OfType<Subject>().Distinct().ToList();
				// Keeps only ratings whose subject and student were both selected. For example,
				// with subjects {Math} and students {A}, a rating for A in German is left out.
				var ratings = Rating.Repository.Where(r => subjects.Contains(r.Subject) && students.Contains(r.Student)).ToList();
				var textModules = selectedBusinessObjects.OfType<TextModule>().Distinct().ToList();
				var templates = GetSelectedTemplates().Distinct().ToList();
				// Adds checked .repx templates (top level of the folder only) whose path, compared
				// case-insensitively, is not already among the selected templates.
				if (IsExportReportEnabled == true) {
					//devexpress templates
					foreach (var checkedReportTemplate in Directory.GetFiles(Ttg.Engine.IO.Folder.DynamicCheckedReportTemplates, "*.repx").Select(t => new TemplateInfo(t))) {
						if (!templates.Any(c => c.Path.Equals(checkedReportTemplate.Path, StringComparison.OrdinalIgnoreCase))) {
							templates.Add(checkedReportTemplate);
						}
					}
				}
				using (var stream = new MemoryStream()) {
					// The whole package is built in memory and returned as a byte array, which the
					// caller encrypts.
					NewDataExchange.Export(stream, students, subjects, ratings, textModules, templates, filter, IsExportDocumentationEnabled, IsExportRecordEnabled, IsExportReportEnabled, false, ExportNote);
					return stream.ToArray();
				}
			});
		}

		private bool CanStartExport(object parameter) => !isExporting;

		/// <summary>
		/// Walks every category, group and element, keeping selected elements that are business
		/// objects; templates are collected separately by GetSelectedTemplates.
		/// </summary>
		private BusinessObject[] GetSelectedBusinessObjects() {
			var businessObjects = new List<BusinessObject>();
			foreach (var category in DataSelection.Categories) {
				foreach (var group in category.Groups) {
					foreach (var element in group.Elements) {
						if (element.IsSelected && element.Element is BusinessObject b) {
							businessObjects.Add(b);
						}
					}
				}
			}
			return businessObjects.ToArray();
		}

		private IEnumerable<TemplateInfo> GetSelectedTemplates() {
			var templates = new List<TemplateInfo>();
			foreach (var category in DataSelection.Categories) {
				foreach (var group in category.Groups) {
					foreach (var element in group.Elements) {
						if (element.IsSelected && element.Element is TemplateInfo ti) {
							templates.Add(ti);
						}
					}
				}
			}
			return templates.ToArray();
		}

		private void ShowSubjectsDetailViewModel() {
			// Shows the subject detail view for the "Alle Fächer" group of the "Fächer" category.
			// If either is missing, DetailArea is left unchanged.
			var subjectCategory = DataSelection.Categories.FirstOrDefault(c => c.Title == "Fächer");
			if (subjectCategory != null) {
				var allSubjectsGroup = subjectCategory.Groups.FirstOrDefault(g => g.Title == "Alle Fächer");
				if (allSubjectsGroup != null) {
					DataSelection.DetailArea = new SubjectsDetailViewModel(allSubjectsGroup, false);
				}
			}
		}
	}
}
