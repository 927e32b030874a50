/*
 * Runs one batch import over several chosen files. Each file is wrapped in a
 * NoonFileImportViewModel that holds its own choices. StartImport checks those choices, asks for
 * confirmation and creates an emergency backup. It then turns each file into a
 * ManualImportViewModel set to full import, selects category groups by their titles and imports
 * the files one after another on a background task, reporting progress through MainWindow.
 * Afterwards it deselects the files, shows select-all again on the parent and closes itself.
 * ToggleOptions switches one option for all files at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Jalbebex.Rescue;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Noon.Stages;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Activities
{
	public sealed class AutomaticImportViewModel : ActivityViewModel
	{
		#region Fields

		/// <summary>
		/// Handed to every ManualImportViewModel and used after the batch to set the parent's
		/// IsSelectAllVisible.
		/// </summary>
		private readonly ChooseImportViewModel parent;

		private RelayCommand startImportCommand;

		private RelayCommand toggleOptionsCommand;

		private bool isImporting;

		#endregion Fields

		#region Constructors

		public AutomaticImportViewModel(ChooseImportViewModel parent, IEnumerable<NoonFile> files)
		{
			this.parent = parent;

			Title = "Sammelübernahme";

			// The wrappers are built once here, so later changes to the source sequence are not
			// reflected in Files.
			Files = new ReadOnlyCollection<NoonFileImportViewModel>(files.Select(f => new NoonFileImportViewModel(f)).ToList());
		}

		#endregion Constructors

		#region Properties

		public ReadOnlyCollection<NoonFileImportViewModel> Files { get; private set; }

		public bool IsImporting
		{
			get { return isImporting; }
			set
			{
				if (isImporting != value)
				{
					isImporting = value;
					RaisePropertyChanged("IsImporting");
				}
			}
		}

		public ICommand StartImportCommand
		{
			get { return startImportCommand ?? (startImportCommand = new RelayCommand(StartImport, CanStartImport)); }
		}

		public ICommand ToggleOptionsCommand
		{
			get { return toggleOptionsCommand ?? (toggleOptionsCommand = new RelayCommand(ToggleOptions)); }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// The outer finally runs on every exit, including the two early returns, so IsImporting,
		/// the command state and the progress display are always reset.
		/// </summary>
		private async void StartImport(object parameter)
		{
			try
			{
				// A file with none of the three data kinds enabled would import nothing, and one
				// such file blocks the whole batch.
				if (!Files.All(f => f.IsStudentImportEnabled || f.IsTextModuleImportEnabled || f.IsTemplateImportEnabled))
				{
				    Dialog.ShowInfo("Bitte wählen Sie für alle Dateien aus, welche Daten übernommen werden sollen");
					return;
				}

				var result = Dialog.ShowProtection(
					"Sammelübernahme",
					"Die gewählten Elemente werden im Modus »Komplettübernahme« übernommen. Dabei werden Klassen, die bereits in der Datenbank vorhanden " +
						"sind, gelöscht und anschließend auf Basis der Quelldaten neu angelegt. Alle anderen Klassen bleiben unverändert.",
					"Übernehmen",
					"Nicht übernehmen");
				// Any answer other than 0 cancels before anything is changed.
				if (result != 0)
					return;

				// Set before RaiseCanExecuteChanged so that CanStartImport already returns false
				// and the command is disabled while the batch runs.
				IsImporting = true;

				Backup.CreateEmergencyBackup(false);

				((RelayCommand)StartImportCommand).RaiseCanExecuteChanged();

				MainWindow.BeginProgress("Die Daten werden übernommen...", Files.Count);

				await Task.Run(async () =>
				{
					// Records whether BeginMultiUpdate was called, so EndMultiUpdate in the
					// finally is only called to match it. There is one pair for the whole batch,
					// not one per file.
					var isTextModuleMultiUpdate = false;

					try
					{
						if (Files.Any(f => f.IsTextModuleImportEnabled))
						{
							TextModule.BeginMultiUpdate();
							isTextModuleMultiUpdate = true;
						}

						for (var i = 0; i < Files.Count; i++)
						{
							var autoImport = Files[i];

							// The loop runs on a thread-pool thread, so every MainWindow update is
							// marshalled to the UI thread.
							MainWindow.Instance.Dispatcher.Invoke(() => MainWindow.SetProgressTitle(String.Format("Die Datei \"{0}\" vom {1} wird übernommen...", autoImport.File.Title, autoImport.File.UploadDate)));

							var importViewModel = new ManualImportViewModel(parent, autoImport.File)
							{
								IsFullImport = true,
								IsImportDocumentationEnabled = autoImport.IsImportDocumentationEnabled,
								IsImportRecordEnabled = autoImport.IsImportRecordEnabled,
								IsImportReportEnabled = autoImport.IsImportReportEnabled,
								IsImportReferencesEnabled = autoImport.IsImportReferencesEnabled,
							};

							if (autoImport.IsStudentImportEnabled)
							{
								// Groups are found by their displayed titles. First throws if a
								// category is missing, while a missing group is just skipped, so
								// renaming a title either fails the import or silently selects
								// less.
								var studentsGroup = importViewModel.DataSelection.Categories.First(c => c.Title == "Schülerstammdaten").Groups.FirstOrDefault(g => g.Title == "Alle Klassen");
								if (studentsGroup != null)
									studentsGroup.IsSelected = true;

								var subjectsCategory = importViewModel.DataSelection.Categories.First(c => c.Title == "Fächer");
								var subjectsGroup = subjectsCategory.Groups.FirstOrDefault(g => g.Title == "Alle Fächer");
								if (subjectsGroup != null)
									subjectsGroup.IsSelected = true;

								// The absence group is looked up inside the subjects category, not
								// its own category.
								var failuresGroup = subjectsCategory.Groups.FirstOrDefault(g => g.Title == "Fehlzeiten");
								if (failuresGroup != null)
									failuresGroup.IsSelected = true;
							}
							
							if (autoImport.IsTextModuleImportEnabled)
							{
								var textModulesGroup = importViewModel.DataSelection.Categories.First(c => c.Title == "Textbausteine").Groups.FirstOrDefault(g => g.Title == "Alle Textbausteine");
								if (textModulesGroup != null)
									textModulesGroup.IsSelected = true;
							}

							if (autoImport.IsTemplateImportEnabled)
							{
								var templatesGroup = importViewModel.DataSelection.Categories.First(c => c.Title == "Vorlagen").Groups.FirstOrDefault(g => g.Title == "Alle Vorlagen");
								if (templatesGroup != null)
									templatesGroup.IsSelected = true;
							}

							await importViewModel.StartImportInternal(this);

							// Copied to a local so the dispatched lambda sees this iteration's
							// value. With 3 files it reports 1, 2 and 3, matching the count passed
							// to BeginProgress.
							var progressValue = i + 1;
							MainWindow.Instance.Dispatcher.Invoke(() => MainWindow.SetProgressValue(progressValue));
						}
					}
					finally
					{
						if (isTextModuleMultiUpdate)
							TextModule.EndMultiUpdate();
					}
				});

			    Dialog.ShowInfo("Die Übernahme der Daten ist abgeschlossen");

				foreach (var autoImport in Files)
				{
					var file = autoImport.File;
					MainWindow.Instance.Dispatcher.Invoke(() => file.IsSelected = false);
				}

				MainWindow.Instance.Dispatcher.Invoke(() => parent.IsSelectAllVisible = true);

			    RaiseRequestClose(null);
			}
			finally
			{
				IsImporting = false;
				((RelayCommand)StartImportCommand).RaiseCanExecuteChanged();
				MainWindow.EndProgress();
			}
		}

		private bool CanStartImport(object parameter)
		{
			return !IsImporting;
		}

		private void ToggleOptions(object parameter)
		{
			// Each parameter string chooses one option. If every file has it on, all are turned
			// off; otherwise all are turned on, so 2 of 3 on gives state false and all 3 end up
			// on.
			if (parameter as string == "Documentation")
			{
				var state = Files.All(f => f.IsImportDocumentationEnabled);
				foreach (var autoImport in Files)
					autoImport.IsImportDocumentationEnabled = !state;
			}

			if (parameter as string == "Record")
			{
				var state = Files.All(f => f.IsImportRecordEnabled);
				foreach (var autoImport in Files)
					autoImport.IsImportRecordEnabled = !state;
			}

			if (parameter as string == "CheckedReport")
			{
				var state = Files.All(f => f.IsImportReportEnabled);
				foreach (var autoImport in Files)
					autoImport.IsImportReportEnabled = !state;
			}

			if (parameter as string == "Reference")
			{
				var state = Files.All(f => f.IsImportReferencesEnabled);
				foreach (var autoImport in Files)
					autoImport.IsImportReferencesEnabled = !state;
			}
		}

		#endregion Methods
	}
}
