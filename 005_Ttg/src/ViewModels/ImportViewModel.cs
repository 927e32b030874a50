/*
 * Loads a data-exchange archive into a selectable tree and then writes the user's selection into
 * the database and the dynamic data folders. Load reads the archive through NewDataExchange.Import
 * and runs DeleteDuplicates, which gives fresh ids to students and classes that collide with
 * existing records and stores each new student id against its archive id in changedIds.
 * StartImport merges students, ratings, text modules and templates. It then copies each student's
 * documentation, attachment, record and checked-report files out of the archive, using changedIds
 * to find entries stored under the old id. Load must run before StartImport, because it sets
 * zipArchivePath and SelectionViewModel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using NDbfReader;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Compression;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Noon.Activities;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.ViewModels
{
	public sealed class ImportViewModel : WorkspaceViewModel
	{
		#region Members

		private ImportMode importMode;
		/// <summary>
		/// Maps each newly generated student id to the id that student had in the archive.
		/// DeleteDuplicates clears and fills it, the file-import methods read it to find archive
		/// entries, and StartImport clears it when it finishes.
		/// </summary>
		private IDictionary<Guid, Guid> changedIds = new Dictionary<Guid, Guid>();
		private SelectionViewModel selectionViewModel;
		private SelectionView selectionView;
		private bool importDocumentation;
		private bool importRecord;
		private bool importReport;
		private bool isImportReasonEnabled;
		private bool isImportReferencesEnabled;
		private ICommand closeCommand;
		private ICommand startImportCommand;
		private ICommand showPreviewCommand;
		private ICommand reselectFileCommand;
		/// <summary>
		/// Archive path set by Load or ChangePath. Every file-import method reopens the archive
		/// from this path rather than keeping it open.
		/// </summary>
		private string zipArchivePath;
		private UpdateMode updateMode;
		/// <summary>
		/// True when the archive path lies under the Noon folder. In that case no SelectionView is
		/// built and no emergency backup is taken.
		/// </summary>
		private bool isNoonImport;

		#endregion

		#region Constructor

		/// <summary>
		/// Defaults to adding only new students, and to appending text when an update runs.
		/// </summary>
		public ImportViewModel()
			: base()
		{
			this.Title = "Datenübernahme";
			this.HelpId = "010";
			this.ImportMode = ImportMode.New;
			this.UpdateMode = UpdateMode.Append;
		}

		/// <summary>
		/// succeeded is true only when Load returns a tuple. On failure an error dialog is shown
		/// here, so callers only need to check the flag.
		/// </summary>
		public ImportViewModel(string path, out bool succeeded)
			: this()
		{
			succeeded = this.Load(path) != null;

			if (!succeeded)
			{
				Dialog.ShowError("Die gewählte Datei kann nicht eingelesen werden", "Möglicherweise ist die Datenweitergabe beschädigt oder es handelt sich bei der gewählten Datei nicht um eine Datenweitergabe.");
			}
		}

		#endregion

		#region Properties

		public bool IsNoonImport
		{
			get { return this.isNoonImport; }

			private set
			{
				if (this.isNoonImport != value)
				{
					this.isNoonImport = value;
					this.RaisePropertyChanged(nameof(IsNoonImport));
				}
			}
		}

		public SelectionViewModel SelectionViewModel
		{
			get
			{
				return this.selectionViewModel;
			}

			private set
			{
				if (!object.ReferenceEquals(this.selectionViewModel, value))
				{
					this.selectionViewModel = value;
					this.RaisePropertyChanged(nameof(SelectionViewModel));
				}
			}
		}

		public SelectionView SelectionView
		{
			get
			{
				return this.selectionView;
			}

			private set
			{
				if (!object.ReferenceEquals(this.selectionView, value))
				{
					this.selectionView = value;
					this.RaisePropertyChanged(nameof(SelectionView));
				}
			}
		}

		public ImportMode ImportMode
		{
			get { return this.importMode; }

			set
			{
				if (this.importMode != value)
				{
					this.importMode = value;
					this.RaisePropertyChanged(nameof(ImportMode));
				}
			}
		}

		public UpdateMode UpdateMode
		{
			get { return this.updateMode; }

			set
			{
				if (this.updateMode != value)
				{
					this.updateMode = value;
					this.RaisePropertyChanged(nameof(UpdateMode));
				}
			}
		}

		public bool ImportDocumentation
		{
			get { return this.importDocumentation; }

			set
			{
				if (this.importDocumentation != value)
				{
					this.importDocumentation = value;
					this.RaisePropertyChanged(nameof(ImportDocumentation));
				}
			}
		}

		public bool ImportRecord
		{
			get { return this.importRecord; }

			set
			{
				if (this.importRecord != value)
				{
					this.importRecord = value;
					this.RaisePropertyChanged(nameof(ImportRecord));
				}
			}
		}

		public bool IsImportReasonEnabled
		{
			get { return this.isImportReasonEnabled; }

			set
			{
				if (this.isImportReasonEnabled != value)
				{
					this.isImportReasonEnabled = value;
					this.RaisePropertyChanged(nameof(IsImportReasonEnabled));
				}
			}
		}

		public bool IsImportReferencesEnabled
		{
			get { return this.isImportReferencesEnabled; }

			set
			{
				if (this.isImportReferencesEnabled != value)
				{
					this.isImportReferencesEnabled = value;
					this.RaisePropertyChanged(nameof(IsImportReferencesEnabled));
				}
			}
		}

		/// <summary>
		/// Besides storing the flag, the setter mirrors it onto the "Ankreuzzeugnisse" node of the
		/// first template category. It therefore needs SelectionViewModel with at least one
		/// template root, because First throws on an empty sequence.
		/// </summary>
		public bool ImportReport
		{
			get { return this.importReport; }

			set
			{
				if (this.importReport != value)
				{
					this.importReport = value;

					// The string matched here is the fifth display name assigned in Load. If that
					// name is renamed in one place only, the lookup finds nothing and the checkbox
					// stays untouched.
					var checkedReports = this.SelectionViewModel.Templates
						.First().Children.FirstOrDefault(c => (string)c.Object == "Ankreuzzeugnisse");

					if (checkedReports != null)
					{
						checkedReports.IsSelected = this.importReport;
					}

					this.RaisePropertyChanged(nameof(ImportReport));
				}
			}
		}

		public override bool CanClose
		{
			get
			{
				return true;
			}
		}

		public ICommand CloseCommand
		{
			get
			{ 
				// Each command is created on first access and cached, so bindings always get the
				// same instance.
				return this.closeCommand ?? (this.closeCommand = new RelayCommand(p => this.Close(), null, "Zurück"));
			}
		}

		public ICommand StartImportCommand
		{
			get
			{ 
				// The command is enabled only while CanStartImport finds a selected object or
				// template.
				return this.startImportCommand ?? (this.startImportCommand = new RelayCommand(this.StartImport, this.CanStartImport, "Übernehmen"));
			}
		}

		public ICommand ShowPreviewCommand
		{
			get
			{
				return this.showPreviewCommand ?? (this.showPreviewCommand = new RelayCommand(this.ShowPreview, this.CanShowPreview, "Vorschau"));
			}
		}

		public ICommand ReselectFileCommand
		{
			get
			{
				return this.reselectFileCommand ?? (this.reselectFileCommand = new RelayCommand(this.ReselectFile, null, "Datei auswählen"));
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns the loaded lists and the archive note, or null when Import reports false or
		/// throws one of the four caught exception types. Those exceptions are logged first. Any
		/// other exception propagates to the caller. On success the previous selection tree is
		/// replaced.
		/// </summary>
		public Tuple<IList<Student>, IList<Subject>, IList<Rating>, IList<TextModule>, IList<TemplateInfo>, string> Load(string path)
		{
			this.zipArchivePath = path;
			// Case-insensitive prefix test on the whole path. A file picked from inside the Noon
			// folder switches the whole workflow to the Noon variant.
			this.IsNoonImport = path.ToLower().StartsWith(Folder.Noon.ToLower());

			IList<Student> students;
			IList<Subject> subjects;
			IList<Rating> ratings;
			IList<TextModule> textModules;
			IList<TemplateInfo> templates;
			string note;

			try
			{
				if (NewDataExchange.Import(path, out students, out subjects, out ratings, out textModules, out templates, out note, this.IsNoonImport) == false)
				{
					return null;
				}
			}
			catch (FileFormatException ex)
			{
				Event.LogException(ex, true);
				return null;
			}
			catch (InvalidFileFormatException ex)
			{
				Event.LogException(ex, true);
				return null;
			}
			catch (InvalidDataException ex)
			{
				Event.LogException(ex, true);
				return null;
			}
			catch (TargetInvocationException ex)
			{
				Event.LogException(ex, true);
				return null;
			}

			// Runs before the selection tree is built. The tree therefore shows only one copy of
			// each student, one rating per subject and the reassigned ids.
			this.DeleteDuplicates(students, ratings);

			var schoolClasses = students.Select(s => s.SchoolClass).Distinct().ToList();

			// Give current selection view a chance to preserve its custom settings
			System.Windows.Controls.Grid extraContentControl = null;
			if (SelectionViewModel != null)
			{
				extraContentControl = SelectionViewModel.ExtraContent;
				SelectionViewModel.ExtraContent = null; // Needed in order to not be the child of 2 parents
			}

			// Setting both to null raises change notifications, so bound UI drops the old tree
			// before the new one is assigned.
			this.SelectionView = null;
			this.SelectionViewModel = null;

			// Build vm lists
			var templateCategories = new List<TemplateCategory>();
			// The folders are paired by index with displayNames, so both arrays must keep the same
			// length and order. A template lands in every category whose folder is a prefix of its
			// path.
			var searchDirs = new[] { Folder.DynamicReportHeaderTemplates, Folder.DynamicReportGradesBlockTemplates, Folder.DynamicReportTemplates, Folder.DynamicReportFooterTemplates, 
                Folder.DynamicCheckedReportTemplates, Folder.DynamicReferenceTemplates, Folder.DynamicDocumentationTemplates, Folder.DynamicListTemplates, Folder.DynamicLabelTemplates };

			var displayNames = new[] { "Zeugnis Kopfbereiche", "Zeugnis Notenblöcke", "Zeugnis Hauptbereiche", "Zeugnis Fußbereiche", "Ankreuzzeugnisse", "Laufbahn", "Dokumentation", "Listen", "Berichte" };

			for (int i = 0; i < searchDirs.Length; i++)
			{
				var templateCategoryDirectory = searchDirs[i];

				// The loop-local copy of the folder is what the lambda captures, so each category
				// filters by its own folder.
				TemplateCategory category = new TemplateCategory(displayNames[i], templates.Where(t => t.Path.StartsWith(templateCategoryDirectory)).ToList());
				templateCategories.Add(category);
			}

			this.SelectionViewModel = new SelectionViewModel(schoolClasses, students, subjects, ratings, textModules, templateCategories);

			if (extraContentControl != null)
			{
				this.SelectionViewModel.ExtraContent = extraContentControl;
			}

			// Noon imports keep the view model for StartImport but never get a view.
			if (this.IsNoonImport == false)
			{
				this.SelectionView = new SelectionView() { DataContext = this.SelectionViewModel };
			}

			return new Tuple<IList<Student>, IList<Subject>, IList<Rating>, IList<TextModule>, IList<TemplateInfo>, string>(students, subjects, ratings, textModules, templates, note);
		}

		/// <summary>
		/// Only redirects later file copying to another archive. The loaded students and ratings
		/// are not reloaded.
		/// </summary>
		public void ChangePath(string path)
		{
			this.zipArchivePath = path;
		}

		/// <summary>
		/// Mutates both lists in place and runs four passes. It reassigns ids of imported classes
		/// that clash with stored classes, keeps one student per id, keeps one rating per student
		/// and subject, and reassigns ids of imported students that clash with stored students,
		/// recording those in changedIds.
		/// </summary>
		private void DeleteDuplicates(IList<Student> students, IList<Rating> ratings)
		{
			this.changedIds.Clear();

			// A class whose id matches a stored class but which is not a duplicate of it gets a
			// new Guid. Every student referencing that instance then carries the new class id.
			var distinctClasses = students.Select(s => s.SchoolClass).Distinct();

			foreach (var distinctClass in distinctClasses)
			{
				foreach (var schoolClass in SchoolClass.Repository)
				{
					var distinctId = distinctClass.Id;

					if (distinctId.Equals(schoolClass.Id))
					{
						if (distinctClass.IsDuplicateOf(schoolClass))
						{
							// Nothing to do however:
							// These single entries are still present in the students
							// collection, but not in the repository, because the
							// SchoolClass Property setter doesn't have duplicate checks
						}
						else
						{
							var newId = Guid.NewGuid();

							distinctClass.Id = newId;
						}
					}
				}
			}

			// For repeated student ids, the copy in the higher ClassYear wins. Example: id X
			// appears in year 5 and year 7, so the year 7 entry is kept. With equal years the
			// first one read stays.
			var existingUniqueStudents = new List<Student>();

			foreach (var student in students)
			{
				var possibleUnique = existingUniqueStudents.FirstOrDefault(s => s.Id.Equals(student.Id));

				if (possibleUnique == null)
				{
					// Is unique yet
					existingUniqueStudents.Add(student);
				}
				else
				{
					// There exists already
					if (possibleUnique.SchoolClass.ClassYear < student.SchoolClass.ClassYear)
					{
						existingUniqueStudents.Remove(possibleUnique);
						existingUniqueStudents.Add(student);
					}
				}
			}

			var existingUniqueRatings = new List<Rating>();

			foreach (var uniqueStudent in existingUniqueStudents)
			{
				if (uniqueStudent == null)
				{
					continue;
				}

				// Ratings are matched by student id. Because dropped duplicates share that id,
				// their ratings compete here as well.
				var ratingsArray = ratings.Where(r => r != null && r.Student != null && r.Student.Id.Equals(uniqueStudent.Id)).ToArray();

				var distinctSubjects = ratingsArray.GroupBy(r => r.Subject).ToArray();
				foreach (var subject in distinctSubjects.Select(g => g.Key))
				{
					// For each distinct subject, get into this collection the grade which has the most important assignments
					var uniqueRating = distinctSubjects.Single(g => g.Key == subject).OrderBy(GetScore).Last();
					existingUniqueRatings.Add(uniqueRating);
				}
			}

			// A kept student whose id matches a stored student that it is not a duplicate of is
			// moved to a new id, so saving it cannot overwrite the stored one.
			foreach (var uniqueStudent in existingUniqueStudents)
			{
				foreach (var student in Student.Repository)
				{
					var uniqueId = uniqueStudent.Id;

					if (uniqueId.Equals(student.Id))
					{
						if (uniqueStudent.IsDuplicateOf(student))
						{
							// Nothing to do however:
							// These single entries are still present in the students
							// collection, but not in the repository, because the
							// Student Property setter doesn't have duplicate checks
						}
						else
						{
							var newId = Guid.NewGuid();

							// Add pair of the modified id and the real student id for later use in rating selection
							this.changedIds.Add(newId, uniqueStudent.Id);

							// Give all ratings of that student new ids
							foreach (var uniqueRating in ratings.Where(r => r?.Student != null && r.Student.Id.Equals(uniqueStudent.Id)))
							{
								uniqueRating.Id = Guid.NewGuid();
							}

							// Register the new student id
							uniqueStudent.Id = newId;
						}
					}
				}
			}

			// Replaces the caller's list contents rather than the list objects, because Load keeps
			// using the same references.
			students.Clear();
			students.AddRange(existingUniqueStudents);

			ratings.Clear();
			ratings.AddRange(existingUniqueRatings);
		}

		/// <summary>
		/// Builds a 28-bit number from which exam fields are filled: bit 2g for value 1 of grade g
		/// and bit 2g+1 for value 2, for grades 0 to 13. CopyTo puts bit 0 lowest, so later grades
		/// dominate. Example: only grade 13 value 2 filled gives 2^27 = 134217728. That beats every
		/// field of grades 0 to 12 filled, which gives 2^26 - 1 = 67108863. The maximum, 2^28 - 1,
		/// still fits a positive int.
		/// </summary>
		private int GetScore(Rating rating)
		{
			var bits = new System.Collections.BitArray(28);

			int i = 0;

			// #
			// Take exams into account
			//
			for (int currentGrade = 0; currentGrade <= 13; currentGrade++)
			{
				bits.Set(i, !string.IsNullOrWhiteSpace(rating.GetValue(currentGrade, 1)));
				i++;
				bits.Set(i, !string.IsNullOrWhiteSpace(rating.GetValue(currentGrade, 2)));
				i++;
			}

			// #
			// Get int value of it
			//
			var bitCollection = new int[1];
			bits.CopyTo(bitCollection, 0);
			return bitCollection[0];
		}

		private void StartImport(object parameter)
		{
			// A ManualImportViewModel parameter supplies both the selection and the options. Any
			// non-null parameter also suppresses the confirmation and info dialogs below.
			// SelectionViewModel is still needed later for the rating lookup.
			var isManualImport = parameter is ManualImportViewModel;

			List<BusinessObject> selectedObjects;
			List<TemplateInfo> selectedTemplates;
			List<TextModule> selectedTextModules;

			if (isManualImport)
			{
				var manual = parameter as ManualImportViewModel;

				// Manual selection
				selectedObjects = manual.GetSelectedBusinessObjects().Distinct().ToList();
				selectedTemplates = manual.GetSelectedTemplates().Distinct().ToList();

				// Attributes
				this.ImportReport = manual.IsImportReportEnabled;
				this.ImportDocumentation = manual.IsImportDocumentationEnabled;
				this.ImportRecord = manual.IsImportRecordEnabled;
				this.IsImportReasonEnabled = manual.IsImportReferencesEnabled;
				this.IsImportReferencesEnabled = manual.IsImportReferencesEnabled;

				// The flags are checked in order, so when several are set the last true one wins.
				// Full beats both update variants, and those beat New.
				if (manual.IsOnlyNewImport)
				{
					this.ImportMode = ImportMode.New;
				}

				if (manual.IsUpdate1Import)
				{
					this.ImportMode = ImportMode.Update;
					this.UpdateMode = UpdateMode.Append;
				}

				if (manual.IsUpdate2Import)
				{
					this.ImportMode = ImportMode.Update;
					this.UpdateMode = UpdateMode.Override;
				}

				if (manual.IsFullImport)
				{
					this.ImportMode = ImportMode.Full;
				}
			}
			else
			{
				// Import GUI selection
				selectedObjects = this.SelectionViewModel.GetSelectedBusinessObjects();
				selectedTemplates = this.SelectionViewModel.GetSelectedTemplates();
			}

			var students = selectedObjects.Where(o => o is Student).Cast<Student>().ToList();
			var subjects = selectedObjects.Where(o => o is Subject).Cast<Subject>().Sort().ToList();
			var textModules = selectedObjects.Where(o => o is TextModule).Cast<TextModule>().ToList();

			// In the GUI, selecting subjects without any class or student is refused, because
			// ratings are only imported together with students.
			if ((isManualImport == false) && (subjects.Count > 0) && (students.Count == 0))
			{
				Dialog.ShowInfo("Bitte markieren Sie mindestens eine Klasse bzw. einen Schüler");
				return;
			}

			// Counts how many stored students a full import would remove. For each class present
			// both in the selection and in the database, the shortfall of imported students is
			// added. Example: 25 stored in 7a and 22 imported gives 3, shown as
			// "Komplettübernahme: 3 Schüler werden gelöscht". With 0 the title gets no suffix.
			if (this.ImportMode == ImportMode.Full && parameter == null)
			{
				// Full import
				// Check whether full import could destroy other students
				Dictionary<SchoolClass, List<Student>> sourceGroups = students.GroupBy(s => s.SchoolClass).ToDictionary(g => g.Key, g => g.ToList());

				var deletedStudents = Student.Repository.Where(s => sourceGroups.ContainsKey(s.SchoolClass)).GroupBy(s => s.SchoolClass).ToDictionary(g => g.Key, g => g.ToList());
				var amount = 0;
				foreach (var keyValuePair in deletedStudents)
				{
					if (sourceGroups[keyValuePair.Key].Count < keyValuePair.Value.Count)
					{
						amount += keyValuePair.Value.Count - sourceGroups[keyValuePair.Key].Count;
					}
				}

				var deleteSension = amount > 1 ? $": {amount} Schüler werden gelöscht" : ": 1 Schüler wird gelöscht";

				var importSelection = Dialog.ShowProtection(
					"Komplettübernahme" + (amount > 0 ? deleteSension : String.Empty), 
					"Ausgewählte Klassen, die bereits in der Datenbank vorhanden sind, werden gelöscht und anschließend auf Basis der Quelldaten neu angelegt. Alle anderen Klassen bleiben unverändert.",
					"Fortsetzen", 
					"Nicht fortsetzen");

				if (importSelection == DialogResult.Negative)
				{
					return;
				}
			}

			WaitDialog waitDialog = null;

			// The wait dialog covers only the backup step. Noon imports skip the backup, so the
			// dialog closes at once for them.
			if (parameter == null)
			{
				waitDialog = new WaitDialog("Eine Notfallsicherung wird angelegt...", null, true);
			}

			if (this.IsNoonImport == false)
			{
				Jalbebex.Rescue.Backup.CreateEmergencyBackup(false);
			}

			waitDialog?.Dispose();

			// Alle ausgewählten Datensätze sind bereits in der Datenbank vorhanden
			var studentsToImport = students.Any();

			var textModulesToImport = textModules.Any();

			var notEverythingMatches = false;
			var noTextModulesMatch = false;

			// Despite its name, this flag is set when every selected student already equals a
			// stored one, so New mode would add nobody.
			if (this.ImportMode == ImportMode.New && studentsToImport)
			{
				if (students.All(newStudent => Student.Repository.Any(existingStudent => existingStudent.Equals(newStudent))))
				{
					notEverythingMatches = true;
				}
			}

			if (textModulesToImport)
			{
				// Set when every selected text module already equals a stored one.
				if (textModules.All(newTextModule => TextModule.Repository.Any(existingTextModule => existingTextModule.Equals(newTextModule))))
				{
					noTextModulesMatch = true;
				}
			}

			// With nothing new on either side the import stops after one combined message. The
			// next two checks stop only when the other kind has nothing to import at all.
			if (notEverythingMatches && noTextModulesMatch && parameter == null)
			{
				Dialog.ShowInfo("Es werden weder Schüler noch Textbausteine übernommen",
					"Mit dem gewählten Modus werden nur Schüler übernommen, die noch nicht in der Datenbank vorhanden sind, alle ausgewählten Schüler sind aber bereits in der Datenbank vorhanden.\n\nAlle ausgewählten Textbausteine sind in der Datenbank bereits vorhanden.", Jalbebex.Ttg.Text.Resources.Strings.Ok);
				return;
			}

			if (notEverythingMatches && parameter == null)
			{
				Dialog.ShowInfo("Es werden keine Schüler übernommen",
					"Mit dem gewählten Modus werden nur Schüler übernommen, die noch nicht in der Datenbank vorhanden sind, alle ausgewählten Schüler sind aber bereits in der Datenbank vorhanden.", Jalbebex.Ttg.Text.Resources.Strings.Ok);
				if (!textModulesToImport)
				{
					return;
				}
			}

			if (noTextModulesMatch && parameter == null)
			{
				Dialog.ShowInfo("Es werden keine Textbausteine übernommen",
					"Alle ausgewählten Textbausteine sind in der Datenbank bereits vorhanden.", Jalbebex.Ttg.Text.Resources.Strings.Ok);
				if (!studentsToImport)
				{
					return;
				}
			}

			// Import students and depending stuff
			if (students.Any())
			{
				// Keeps ratings of the selected students for selected subjects that also exist in
				// Subject.Repository by Equals. The source is the loaded RatingRepository, not the
				// database.
				var ratingsAssociatedWithImportedStudents = this.SelectionViewModel.RatingRepository.Where(r => students.Contains(r.Student) && subjects.Contains(r.Subject) && Subject.Repository.Any(s => s.Equals(r.Subject))).ToList();

				// Full mode hands everything to Merge in one call, passing changedIds. Files are
				// then copied with overwrite on and no differentIds, so archive names are resolved
				// through changedIds alone.
				if (this.ImportMode == ImportMode.Full)
				{
					// Import the complete students + their repsective ratings at once
					if (parameter == null)
					{
						waitDialog = new WaitDialog("Datenübernahme", "Die Schüler werden übernommen...");
					}

					try
					{
						// The connection opens inside try and closes in finally, so a failing
						// Merge still releases it.
						DataAccessManager.Provider.OpenConnection(true);
						NewDataExchange.Merge(students.ToList(), ratingsAssociatedWithImportedStudents.ToList(), ImportMode.Full, this.changedIds);
					}
					finally
					{
						DataAccessManager.Provider.CloseConnection();
					}
					waitDialog?.Dispose();

					// Import attachments. Always overwrite on full import
					ImportAttachments(students, null);

					if (this.ImportDocumentation)
					{
						if (parameter == null)
						{
							waitDialog = new WaitDialog("Datenübernahme", "Die Dokumentationen werden übernommen...");
						}

						this.ImportDocumentations(students, null, true);
						waitDialog?.Dispose();
					}

					if (this.ImportRecord)
					{
						if (parameter == null)
						{
							waitDialog = new WaitDialog("Datenübernahme", "Die Beratungsprotokolle werden übernommen...");
						}

						this.ImportRecords(students, null, true);
						
						waitDialog?.Dispose();
					}

					if (this.ImportReport)
					{
						if (parameter == null)
						{
							waitDialog = new WaitDialog("Datenübernahme", "Die Ankreuzzeugnisse werden übernommen...");
						}

						this.ImportReports(students, true);

						waitDialog?.Dispose();
					}

					waitDialog?.Dispose();
				}

				// Maps an imported student id to the id of the stored student it equals. File
				// copies for that student then land under the stored student's files instead of
				// creating new ones.
				var differentIds = new Dictionary<Guid, Guid>();

				if (this.ImportMode == ImportMode.Update || this.ImportMode == ImportMode.New)
				{
					// Import the students one by one to be able to preserve their ids
					// and import the depending ratings right after that for more safety

					List<Student> updatedStudents = new List<Student>();
					// Only non-manual runs get a progress dialog, with one step per student.
					if (isManualImport == false)
					{
						waitDialog = new WaitDialog("Datenübernahme", "Die Schüler werden übernommen...", false);
					}

					try
					{
						DataAccessManager.Provider.OpenConnection(true);

						if (waitDialog != null)
						{
							waitDialog.MaxValue = students.Count();
						}

						// Groups the filtered ratings by student, so each student's ratings are
						// looked up once.
						var ratingsLookup = new Dictionary<Student, IList<Rating>>();
						foreach (var rating in ratingsAssociatedWithImportedStudents)
						{
							if (ratingsLookup.ContainsKey(rating.Student))
							{
								ratingsLookup[rating.Student].Add(rating);
							}
							else
							{
								var ratings = new List<Rating>() { rating };
								ratingsLookup.Add(rating.Student, ratings);
							}
						}

						foreach (var student in students)
						{
							// Get already create school class instance as this must be the same
							var schoolClass = student.SchoolClass;

							// Classes are matched by name and year. Students are attached to the
							// stored instance when one exists; otherwise the imported class is
							// saved.
							var findOrCreateClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == schoolClass.ClassName && c.ClassYear == schoolClass.ClassYear);
							if (findOrCreateClass != null)
							{
								student.SchoolClass = findOrCreateClass;
							}
							else
							{
								student.SchoolClass.Save();
							}

							var newStudent = student;
							var existingStudent = Student.Repository.FirstOrDefault(s => s.Equals(newStudent));

							if (existingStudent != null && newStudent != null && (existingStudent.Id != newStudent.Id))
							{
								differentIds.Add(newStudent.Id, existingStudent.Id);
							}

							IList<Rating> firedRatings;
							if (!ratingsLookup.TryGetValue(student, out firedRatings))
							{
								firedRatings = new List<Rating>();
							}

							// A new student is saved. With no imported ratings it gets fresh ones.
							// Otherwise each rating is re-pointed to the stored subject with the
							// same title and saved. Ratings whose subject title has no stored
							// match are dropped. Every stored subject still lacking a rating then
							// gets a new one.
							if (existingStudent == null)
							{
								updatedStudents.Add(student);

								student.Save();

								if (firedRatings.Count == 0)
								{
									student.CreateRatings(true);
								}
								else
								{
									// Fix reference pollution
									foreach (var rating in firedRatings)
									{
										if (rating != null)
										{
											var fixedSubject = Subject.Repository.FirstOrDefault(s => s.Title != null && s.Title.Equals(rating.Subject.Title));

											if (fixedSubject != null)
											{
												rating.Subject = fixedSubject;
												rating.Save();

												student.Ratings.Add(rating);
											}
										}
									}

									// Add ratings from this import that are not yet present
									foreach (var subject in Subject.Repository)
									{
										if (student.Ratings.FirstOrDefault(r => r.Subject.Equals(subject)) == null)
										{
											var rating = Rating.CreateNew(student, subject, true);
											rating.Save();

											student.Ratings.Add(rating);
										}
									}
								}
							}
							else
							{
								// Update data of existing student
								if (this.IsImportReasonEnabled)
								{
									existingStudent.Reason = student.Reason;
									existingStudent.Save();
								}

								if (this.IsImportReferencesEnabled)
								{
									existingStudent.Reason = student.Reason;
									existingStudent.Trend = student.Trend;
									existingStudent.Request = student.Request;
									existingStudent.Recommendation = student.Recommendation;
									existingStudent.Decision = student.Decision;

									existingStudent.ConsultationDate = student.ConsultationDate;
									existingStudent.ConsultationTime = student.ConsultationTime;
									existingStudent.TargetSchool = student.TargetSchool;
									existingStudent.RegistrationDate = student.RegistrationDate;

									existingStudent.Save();
								}

								// Update mode adds the imported student object, not the stored
								// one. Its id is mapped to the stored id through differentIds when
								// files are copied.
								if (this.ImportMode == ImportMode.Update)
								{
									updatedStudents.Add(student);

									var ratingsToImport = Rating.Repository.Where(r => r.Student == existingStudent);

									foreach (var ratingToImport in ratingsToImport)
									{
										// Grades are always overridden
										var importGrade = this.UpdateMode == UpdateMode.Override || ratingToImport.Subject.IsGrade == true;

										var currentValue = ratingToImport.Current;

										var ratingToOverride = firedRatings.FirstOrDefault(r => r.Subject.Equals(ratingToImport.Subject));
										if (ratingToOverride != null)
										{
											var valueToImport = ratingToOverride.Current;

											// If the value is != empty
											if (valueToImport != String.Empty)
											{
												// If the value is to be imported, completely override it
												// Otherwise append it to the already existing content, seperated by a space (if not already present)
												if (!importGrade && currentValue != String.Empty)
												{
													valueToImport = currentValue + (currentValue.EndsWith(" ") || currentValue.EndsWith("\n") || currentValue.EndsWith("\r") ? String.Empty : " ") + valueToImport;
												}

												ratingToImport.Current = valueToImport;
											}

											ratingToImport.Save();
										}
									}
								}
							}

							if (waitDialog != null)
							{
								waitDialog.Value++;
							}
						}
					}
					finally
					{
						DataAccessManager.Provider.CloseConnection();
						waitDialog?.Dispose();
					}


					// Runs after the connection is closed and only for updatedStudents. In New
					// mode, existing students therefore keep their files untouched.
					ImportAttachments(updatedStudents, differentIds);

					if (this.ImportDocumentation)
					{
						if (isManualImport == false)
						{
							waitDialog = new WaitDialog("Datenübernahme", "Die Dokumentationen werden übernommen...", true);
						}
						try
						{
							this.ImportDocumentations(updatedStudents, differentIds, true);
						}
						finally
						{
							waitDialog?.Dispose();
						}
					}

					if (this.ImportRecord)
					{
						if (isManualImport == false)
						{
							waitDialog = new WaitDialog("Datenübernahme", "Die Beratungsprotokolle werden übernommen...", true);
						}
						try
						{
							this.ImportRecords(updatedStudents, differentIds, true);
						}
						finally
						{
							waitDialog?.Dispose();
						}
					}
					
					if (this.ImportReport)
					{
						if (isManualImport == false)
						{
							waitDialog = new WaitDialog("Datenübernahme", "Die Ankreuzzeugnisse werden übernommen...", true);
						}
						try
						{
							this.ImportReports(updatedStudents, true);
						}
						finally
						{
							waitDialog?.Dispose();
						}
					}
				}
			}

			// Import text modules
			if (textModules.Any())
			{
				// Each text module not equal to a stored one gets a new id and a non-null
				// IsFavorite before saving. Progress only advances for saved modules, so the bar
				// may stop short of MaxValue.
				if (isManualImport == false)
				{
					waitDialog = new WaitDialog("Datenübernahme", "Die Textbausteine werden übernommen...", false);
				}
				try
				{
					DataAccessManager.Provider.OpenConnection(true);

					if (waitDialog != null)
					{
						waitDialog.MaxValue = textModules.Count();
					}

					foreach (var textModule in textModules)
					{
						// Check for equal records
						var tm = textModule;
						if (TextModule.Repository.Any(t => t.Equals(tm)) == false)
						{
							// Every textmodule is viewed unique so assign a new id
							textModule.Id = Guid.NewGuid();
							if (textModule.IsFavorite == null)
							{
								textModule.IsFavorite = false;
							}

							textModule.Save();
							if (waitDialog != null)
							{
								waitDialog.Value++;
							}
						}
					}
				}
				finally
				{
					DataAccessManager.Provider.CloseConnection();
					waitDialog?.Dispose();
				}
			}

			// Import templates
			if (selectedTemplates.Count > 0)
			{
				// The template cache is cleared before files are replaced. File.Create truncates
				// an existing template, and a non-null Note is written beside it with a .txt
				// extension.
				Program.ClearTemplateCache();

				foreach (var template in selectedTemplates)
				{
					using (FileStream stream = File.Create(template.Path))
					{
						stream.Write(template.Content, 0, template.Content.Length);

						// Write overview
						if (template.Note != null)
						{
							File.WriteAllText(Path.ChangeExtension(template.Path, ".txt"), template.Note);
						}
					}
				}
			}

			// Cleanup
			this.changedIds.Clear();

			// Silent import?
			if (parameter == null)
			{
				Dialog.ShowInfo("Die Datenübernahme wurde erfolgreich abgeschlossen");
			}
		}

		/// <summary>
		/// Chooses the archive entry and the target file per student. With a differentIds hit, the
		/// archive name uses the student's id and the target uses the stored student's id.
		/// Otherwise the archive name is the pre-rename id from changedIds and the target uses the
		/// current id. Example: a student renamed from A to B reads Documentations\A.ttgdoc and
		/// writes Documentations\B.ttgdoc. Without overwrite an existing target is kept.
		/// </summary>
		private void ImportDocumentations(IEnumerable<Student> students, IDictionary<Guid, Guid> differentIds, bool overwrite)
		{
			using (ZipArchive archive = ZipArchive.OpenOnFile(this.zipArchivePath, FileMode.Open, FileAccess.Read, FileShare.Read, false))
			{
				foreach (var student in students)
				{
					string fileName;
					Guid newId;
					string outputDir;

					if (differentIds != null && differentIds.TryGetValue(student.Id, out newId))
					{
						fileName = @"Documentations\" + student.Id + ".ttgdoc";
						outputDir = Path.Combine(Folder.DynamicData, @"Documentations\" + newId + ".ttgdoc");
					}
					else
					{
						Guid uniqueId;
						if (!this.changedIds.TryGetValue(student.Id, out uniqueId))
						{
							uniqueId = student.Id;
						}

						fileName = @"Documentations\" + uniqueId + ".ttgdoc";
						outputDir = Path.Combine(Folder.DynamicData, @"Documentations\" + student.Id + ".ttgdoc");
					}

					// outputDir holds a file path, so its directory is created before writing.
					string outputDirectory = Path.GetDirectoryName(outputDir);

					if (!Directory.Exists(outputDirectory))
					{
						Directory.CreateDirectory(outputDirectory);
					}

					if (archive.FileExists(fileName))
					{
						if (overwrite || !File.Exists(outputDir))
						{
							var zipFileInfo = archive.GetFile(fileName);
							using (Stream fileInpStream = zipFileInfo.GetStream(FileMode.Open, FileAccess.Read))
							{
								using (var binReader = new BinaryReader(fileInpStream))
								{
									// The entry is buffered fully in memory and written in one
									// call, replacing any existing file.
									using (var memInpStream = new MemoryStream())
									{
										// Copy memory using 1K buffer
										byte[] buffer = new byte[1024];
										int bytesRead = binReader.Read(buffer, 0, buffer.Length);

										while (bytesRead > 0)
										{
											memInpStream.Write(buffer, 0, bytesRead);
											bytesRead = binReader.Read(buffer, 0, buffer.Length);
										}

										File.WriteAllBytes(outputDir, memInpStream.ToArray());
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same id resolution as ImportDocumentations, but existing files are always overwritten.
		/// Each student is looked up under two extensions, .ttgav2 and .ttga, and a missing entry
		/// of either kind is skipped.
		/// </summary>
		private void ImportAttachments(IEnumerable<Student> students, IDictionary<Guid, Guid> differentIds)
		{
			using (ZipArchive archive = ZipArchive.OpenOnFile(this.zipArchivePath, FileMode.Open, FileAccess.Read, FileShare.Read, false))
			{
				foreach (var student in students)
				{
					string fileName;
					Guid newId;
					string outputDir;

					if (differentIds != null && differentIds.TryGetValue(student.Id, out newId))
					{
						fileName = @"Attachments\" + student.Id + ".ttgav2";
						outputDir = Path.Combine(Folder.DynamicData, @"Attachments\" + newId + ".ttgav2");
					}
					else
					{
						Guid uniqueId;
						if (!this.changedIds.TryGetValue(student.Id, out uniqueId))
						{
							uniqueId = student.Id;
						}

						fileName = @"Attachments\" + uniqueId + ".ttgav2";
						outputDir = Path.Combine(Folder.DynamicData, @"Attachments\" + student.Id + ".ttgav2");
					}

					var outputDirectory = Path.GetDirectoryName(outputDir);

					if (!Directory.Exists(outputDirectory))
					{
						Directory.CreateDirectory(outputDirectory);
					}

					if (archive.FileExists(fileName))
					{
						var zipFileInfo = archive.GetFile(fileName);
						using (Stream fileInpStream = zipFileInfo.GetStream(FileMode.Open, FileAccess.Read))
						{
							using (var binReader = new BinaryReader(fileInpStream))
							{
								using (var memInpStream = new MemoryStream())
								{
									// Copy memory using 1K buffer
									byte[] buffer = new byte[1024];
									int bytesRead = binReader.Read(buffer, 0, buffer.Length);

									while (bytesRead > 0)
									{
										memInpStream.Write(buffer, 0, bytesRead);
										bytesRead = binReader.Read(buffer, 0, buffer.Length);
									}

									File.WriteAllBytes(outputDir, memInpStream.ToArray());
								}
							}
						}
					}

					// Switches both the archive name and the target to the second extension while
					// keeping the resolved ids.
					fileName = Path.ChangeExtension(fileName, ".ttga");
					outputDir = Path.ChangeExtension(outputDir, ".ttga");

					if (archive.FileExists(fileName))
					{
						var zipFileInfo = archive.GetFile(fileName);
						using (Stream fileInpStream = zipFileInfo.GetStream(FileMode.Open, FileAccess.Read))
						{
							using (var binReader = new BinaryReader(fileInpStream))
							{
								using (var memInpStream = new MemoryStream())
								{
									// Copy memory using 1K buffer
									byte[] buffer = new byte[1024];
									int bytesRead = binReader.Read(buffer, 0, buffer.Length);

									while (bytesRead > 0)
									{
										memInpStream.Write(buffer, 0, bytesRead);
										bytesRead = binReader.Read(buffer, 0, buffer.Length);
									}

									File.WriteAllBytes(outputDir, memInpStream.ToArray());
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same id resolution and overwrite rule as ImportDocumentations, applied to files under
		/// Records with the .ttgrec extension.
		/// </summary>
		private void ImportRecords(IEnumerable<Student> students, IDictionary<Guid, Guid> differentIds, bool overwrite)
		{
			using (ZipArchive archive = ZipArchive.OpenOnFile(this.zipArchivePath, FileMode.Open, FileAccess.Read, FileShare.Read, false))
			{
				foreach (var student in students)
				{
					string fileName;
					Guid newId;
					string outputDir;

					if (differentIds != null && differentIds.TryGetValue(student.Id, out newId))
					{
						fileName = @"Records\" + student.Id + ".ttgrec";
						outputDir = Path.Combine(Folder.DynamicData, @"Records\" + newId + ".ttgrec");
					}
					else
					{
						Guid uniqueId;
						if (!this.changedIds.TryGetValue(student.Id, out uniqueId))
						{
							uniqueId = student.Id;
						}

						fileName = @"Records\" + uniqueId + ".ttgrec";
						outputDir = Path.Combine(Folder.DynamicData, @"Records\" + student.Id + ".ttgrec");
					}

					var outputDirectory = Path.GetDirectoryName(outputDir);

					if (!Directory.Exists(outputDirectory))
					{
						Directory.CreateDirectory(outputDirectory);
					}

					if (archive.FileExists(fileName))
					{
						if (overwrite || !File.Exists(outputDir))
						{
							var zipFileInfo = archive.GetFile(fileName);
							using (Stream fileInpStream = zipFileInfo.GetStream(FileMode.Open, FileAccess.Read))
							{
								using (var binReader = new BinaryReader(fileInpStream))
								{
									using (var memInpStream = new MemoryStream())
									{
										// Copy memory using 1K buffer
										byte[] buffer = new byte[1024];
										int bytesRead = binReader.Read(buffer, 0, buffer.Length);

										while (bytesRead > 0)
										{
											memInpStream.Write(buffer, 0, bytesRead);
											bytesRead = binReader.Read(buffer, 0, buffer.Length);
										}

										File.WriteAllBytes(outputDir, memInpStream.ToArray());
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Conditional on DEBUG, so calls to this and DebugLog are removed from builds without that
		/// symbol.
		/// </summary>
		[Conditional("DEBUG")]
		private static void DebugLogClear()
		{
			File.Delete(Path.Combine(Folder.Temp, "Import.log"));
		}

		[Conditional("DEBUG")]
		private static void DebugLog(string line = null)
		{
			File.AppendAllLines(Path.Combine(Folder.Temp, "Import.log"), new[] { line ?? string.Empty });
		}

		/// <summary>
		/// Scans every archive entry for every student, so the work grows with students times
		/// entries. Entries ending in .ttgrep belong to a student when the name contains the
		/// archive id in "N" format, 32 hex digits without hyphens. For renamed students that id
		/// comes from changedIds and is replaced by the current id in the target path.
		/// </summary>
		private void ImportReports(IEnumerable<Student> students, bool overwrite)
		{
			using (ZipArchive archive = ZipArchive.OpenOnFile(this.zipArchivePath, FileMode.Open, FileAccess.Read, FileShare.Read, false))
			{
				foreach (var student in students)
				{
					foreach (var fileInfo in archive.Files)
					{
						var absoluteOutputPath = Path.Combine(Folder.DynamicData, fileInfo.Name);
						if (absoluteOutputPath.ToLower().EndsWith(".ttgrep"))
						{
							var directory = Path.GetDirectoryName(absoluteOutputPath);
							// The target directory is created for every report entry, even ones
							// that turn out to belong to another student.
							if (!Directory.Exists(directory))
							{
								Directory.CreateDirectory(directory);
							}

							Guid uniqueId;
							if (this.changedIds.TryGetValue(student.Id, out uniqueId))
							{
								absoluteOutputPath = absoluteOutputPath.Replace(uniqueId.ToString("N"), student.Id.ToString("N"));
							}
							else
							{
								uniqueId = student.Id;
							}

							if (fileInfo.Name.Contains(uniqueId.ToString("N")))
							{
								using (Stream fileInpStream = fileInfo.GetStream(FileMode.Open, FileAccess.Read))
								{
									using (var binReader = new BinaryReader(fileInpStream))
									{
										using (var memInpStream = new MemoryStream())
										{
											// Copy memory using 1K buffer
											byte[] buffer = new byte[1024];
											int bytesRead = binReader.Read(buffer, 0, buffer.Length);

											while (bytesRead > 0)
											{
												memInpStream.Write(buffer, 0, bytesRead);
												bytesRead = binReader.Read(buffer, 0, buffer.Length);
											}

											// When the student already has a report, the two are
											// merged. Elements whose stored value contains "True"
											// are kept, their same-id counterparts in the imported
											// report are removed, and the kept ones are added.
											// Checks made locally therefore win, while unchecked
											// entries take the imported state.
											if (File.Exists(absoluteOutputPath))
											{
												XDocument existingCheckedReport;
												CheckedReport.LoadFromEncryptedFile(File.ReadAllBytes(absoluteOutputPath), out existingCheckedReport);

												XDocument importingCheckedReport;
												CheckedReport.LoadFromEncryptedFile(memInpStream.ToArray(), out importingCheckedReport);

												// Get all changed entries from the student's existing checked report
												var checkedElements = existingCheckedReport.Root.Elements().Where(e => e.Value.Contains(bool.TrueString));

												// Delete all elements that are selected in the target checked report
												importingCheckedReport.Root.Elements().Where(te => checkedElements.Any(ce => ce.Attribute("id").Value == te.Attribute("id").Value)).Remove();

												// Add all changed elements
												importingCheckedReport.Root.Add(checkedElements);

												CheckedReport.SaveToEncryptedFile(absoluteOutputPath, importingCheckedReport);
											}
											else
											{
												File.WriteAllBytes(absoluteOutputPath, memInpStream.ToArray());
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts every selected business object, not just students, plus templates. It needs a
		/// loaded SelectionViewModel.
		/// </summary>
		private bool CanStartImport(object parameter)
		{
			int numSelectedStudents = this.SelectionViewModel.GetSelectedBusinessObjects().Count();
			int numSelectedTemplates = this.SelectionViewModel.GetSelectedTemplates().Count();

			return numSelectedStudents > 0 || numSelectedTemplates > 0;
		}

		/// <summary>
		/// The preview needs at least one class, student, subject and rating. Unlike StartImport,
		/// ratings here match stored subjects by title rather than by Equals. The preview is built
		/// asynchronously behind a wait dialog and then shown modally.
		/// </summary>
		private async void ShowPreview(object parameter)
		{
			var selectedObjects = this.SelectionViewModel.GetSelectedBusinessObjects();
			var students = selectedObjects.Where(o => o is Student).Cast<Student>().ToList();
			var subjects = selectedObjects.Where(o => o is Subject).Cast<Subject>().ToList();
			var schoolClasses = students.Select(s => s.SchoolClass).Distinct().ToList();

			var ratings = this.SelectionViewModel.RatingRepository.Where(r => students.Contains(r.Student) && subjects.Contains(r.Subject) && Subject.Repository.Any(s => s.Title != null && s.Title.Equals(r.Subject.Title))).ToList();

			if (schoolClasses.Count == 0 || students.Count == 0 || subjects.Count == 0 || ratings.Count == 0)
			{
				Dialog.ShowInfo("Eine Druckvorschau nicht möglich", "Für die Vorschau muss mindestens ein Fach sowie ein Schüler gewählt werden. Eine Vorschau für die Textbausteine ist nicht verfügbar.", Jalbebex.Ttg.Text.Resources.Strings.Ok);
				return;
			}

			// Gather all data
			ImportPreviewViewModel viewModel = new ImportPreviewViewModel(this);
			using (new WaitDialog("Die Importvorschau wird vorbereitet..."))
			{
				await viewModel.InitializeAsync(schoolClasses, students, ratings, this.ImportMode, this.UpdateMode);
			}

			// Check if there are any students to import
			if (viewModel.CurrentSchoolClass == null)
			{
				Dialog.ShowInfo("In der gewählten Datei befinden sich keine neuen Schüler");

				return;
			}

			// Show the dialog
			var view = new ImportPreviewView()
			{
				DataContext = viewModel,
				Owner = MainWindow.Instance
			};

			viewModel.RequestClose += (a, b) =>
			{
				view.Close();
			};

			// Window size and position are restored before showing and saved when the window
			// closes.
			AppConfig.LoadWindowState(view);
			view.Closed += (s, a) =>
			{
				AppConfig.SaveWindowState(view);
			};

			view.ShowDialog();
		}

		private bool CanShowPreview(object parameter)
		{
			return this.CanStartImport(parameter);
		}

		/// <summary>
		/// Starts the file dialog in the folder stored for the export view, falling back to the
		/// user's documents folder. Cancelling changes nothing. Load sets zipArchivePath before
		/// reading, so a failed load leaves the path on the new file while the previous tree stays.
		/// </summary>
		public void ReselectFile(object parameter)
		{
			string path = AppConfig.GetValue(nameof(ExportViewModel) + ".InitialDirectory") as string;
			if (path == null || !Directory.Exists(path))
			{
				path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}

			var dialog = new Microsoft.Win32.OpenFileDialog()
			{
				Title = "Auswahl der Datei für die Datenübernahme",
				InitialDirectory = path,
				Filter = "TLH to Go - Datenweitergabe (*.ttgexp)|*.ttgexp",
				DefaultExt = ".ttgexp"
			};

			if (dialog.ShowDialog() == false)
			{
				return;
			}

			if (this.Load(dialog.FileName) == null)
			{
				Dialog.ShowError("Die gewählte Datei kann nicht eingelesen werden", "Möglicherweise ist die Datenweitergabe beschädigt oder es handelt sich bei der gewählten Datei nicht um eine Datenweitergabe.");
			}
		}

		#endregion
	}
}
