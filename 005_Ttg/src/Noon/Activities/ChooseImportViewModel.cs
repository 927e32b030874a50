/*
 * Shows the available files, tracks which of them are selected, and launches imports or deletes
 * the selected files. The constructor subscribes to each file's PropertyChanged. An IsSelected
 * change rebuilds selectedFiles, IsMultiSelection and the select-all state, and an IsAnalyzing
 * change re-checks both import commands. When the collection changes, a handler is attached to
 * every file in the list. A manual import needs exactly one selected file that is not analyzing;
 * an automatic import needs more than one, with none analyzing. Either kind opens a child
 * activity, and the area returns here when that child requests close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Noon.Stages;

namespace Jalbebex.Ttg.Noon.Activities
{
	public sealed class ChooseImportViewModel : ActivityViewModel
	{
		#region Fields

		private readonly ActivityAreaViewModel activityAreaViewModel;

		/// <summary>
		/// Derived from Files on each selection change, and also shrunk directly when files are
		/// deleted.
		/// </summary>
		private readonly ObservableCollection<NoonFile> selectedFiles;

		private bool isSelectAllVisible;
		private bool isMultiSelection;

		private RelayCommand startManualImportCommand;

		private RelayCommand startAutomaticImportCommand;

		private RelayCommand selectOrUnselectFilesCommand;

		private RelayCommand deleteSelectedFilesCommand;

		/// <summary>
		/// The writable collection behind Files; deletion removes entries through this field.
		/// </summary>
		private readonly ObservableCollection<NoonFile> files;

		#endregion Fields

		#region Constructors

		public ChooseImportViewModel(NoonViewModel noonViewModel, ActivityAreaViewModel activityAreaViewModel, ObservableCollection<NoonFile> files)
		{
			this.activityAreaViewModel = activityAreaViewModel;

			Title = "Datenübernahme";

			this.files = files;
			Files = new ReadOnlyObservableCollection<NoonFile>(files);
			// These handlers use selectedFiles, which is only assigned further down. They run only
			// when events fire after construction.
			files.CollectionChanged += (s, a) =>
			{
				IsSelectAllVisible = true;

				selectedFiles.Fill(Files.Where(f => f.IsSelected).ToArray());
				foreach (var file in Files)
				{
					file.PropertyChanged += (s2, a2) =>
					{
						if (a2.PropertyName == "IsSelected")
						{
							selectedFiles.Fill(Files.Where(f => f.IsSelected).ToArray());
							// For example, two selected files give true and one gives false.
							IsMultiSelection = SelectedFiles.Count > 1;
							IsSelectAllVisible = true;
						}
						
						if (a2.PropertyName == "IsAnalyzing")
						{
							((RelayCommand)StartManualImportCommand).RaiseCanExecuteChanged();
							((RelayCommand)StartAutomaticImportCommand).RaiseCanExecuteChanged();
						}

					};
				}
			};

			foreach (var file in Files)
			{
				file.PropertyChanged += (s, a) =>
				{
					if (a.PropertyName == "IsSelected")
					{
						selectedFiles.Fill(Files.Where(f => f.IsSelected).ToArray());
						IsMultiSelection = SelectedFiles.Count > 1;
						IsSelectAllVisible = true;
					}
					
					if (a.PropertyName == "IsAnalyzing")
					{
						((RelayCommand)StartManualImportCommand).RaiseCanExecuteChanged();
						((RelayCommand)StartAutomaticImportCommand).RaiseCanExecuteChanged();
					}
				};
			}

			this.selectedFiles = new ObservableCollection<NoonFile>();
			SelectedFiles = new ReadOnlyObservableCollection<NoonFile>(selectedFiles);

			IsSelectAllVisible = true;
		}

		#endregion Constructors

		#region Properties

		public ReadOnlyObservableCollection<NoonFile> Files { get; private set; }

		public ReadOnlyObservableCollection<NoonFile> SelectedFiles { get; private set; }

		/// <summary>
		/// Also decides the next action of SelectOrUnselectFiles: true means the next call selects
		/// all files.
		/// </summary>
		public bool IsSelectAllVisible
		{
			get { return isSelectAllVisible; }
			set
			{
				if (isSelectAllVisible != value)
				{
					isSelectAllVisible = value; 
					RaisePropertyChanged("IsSelectAllVisible");
				}
			}
		}

		public bool IsMultiSelection
		{
			get { return isMultiSelection; }
			private set
			{
				if (isMultiSelection != value)
				{
					isMultiSelection = value;
					RaisePropertyChanged("IsMultiSelection");
				}
			}
		}

		public ICommand StartManualImportCommand
		{
			get { return startManualImportCommand ?? (startManualImportCommand = new RelayCommand(StartManualImport, CanStartManualImport)); }
		}

		public ICommand StartAutomaticImportCommand
		{
			get { return startAutomaticImportCommand ?? (startAutomaticImportCommand = new RelayCommand(StartAutomaticImport, CanStartAutomaticImport)); }
		}

		public ICommand SelectOrUnselectFilesCommand
		{
			get { return selectOrUnselectFilesCommand ?? (selectOrUnselectFilesCommand = new RelayCommand(SelectOrUnselectFiles)); }
		}

		public ICommand DeleteSelectedFilesCommand
		{
			get { return deleteSelectedFilesCommand ?? (deleteSelectedFilesCommand = new RelayCommand(DeleteSelectedFiles, CanDeleteSelectedFiles)); }
		}

		#endregion Properties

		#region Methods
		
		public void Reactivate()
		{
			activityAreaViewModel.CurrentActivity = this;
		}

		private void StartManualImport(object parameter)
		{
			// First would throw with no selection; CanStartManualImport keeps the command disabled
			// in that case.
			var activity = new ManualImportViewModel(this, Files.First(f => f.IsSelected));
			activity.RequestClose += (s, a) => activityAreaViewModel.CurrentActivity = this;
			activityAreaViewModel.CurrentActivity = activity;
		}

		private bool CanStartManualImport(object parameter)
		{
			var files = Files.Where(f => f.IsSelected).ToArray();
			// Two selected files, or one that is still analyzing, disable the manual import.
			return files.Length == 1 && !files[0].IsAnalyzing;
		}

		private void StartAutomaticImport(object parameter)
		{
			var activity = new AutomaticImportViewModel(this, Files.Where(f => f.IsSelected));
			activity.RequestClose += (s, a) => activityAreaViewModel.CurrentActivity = this;
			activityAreaViewModel.CurrentActivity = activity;
		}

		private bool CanStartAutomaticImport(object parameter)
		{
			var files = Files.Where(f => f.IsSelected).ToArray();
			return files.Length > 1 && !files.Any(f => f.IsAnalyzing);
		}

		private void SelectOrUnselectFiles(object parameter)
		{
			// Example: with the flag true, all files are selected and the flag ends false, so the
			// next call deselects. Each IsSelected change sets the flag back to true, so the
			// assignment after the loop must come last.
			var isSelected = IsSelectAllVisible;
			foreach (var file in Files)
				file.IsSelected = isSelected;

			IsSelectAllVisible = !isSelected;
		}

		private void DeleteSelectedFiles(object parameter)
		{
			var result = Dialog.ShowQuestion(
				"Möchten Sie die markierten Dateien löschen?",
				"Die Dateien müssen bei versehentlichem Löschen erneut vom ursprünglichen Benutzer angefordert werden.",
				"Löschen",
				"Nicht löschen");
			if (!result)
				return;

			// Counts files skipped because they are analyzing or because deletion threw; any
			// nonzero count produces one info dialog at the end.
			var locked = 0;

			try
			{
				MainWindow.BeginProgress("Die markierten Dateien werden gelöscht...");

				// Iterates a snapshot because selectedFiles is changed inside the loop.
				foreach (var f in selectedFiles.ToArray())
				{
					if (f.IsAnalyzing == true)
					{
						locked++;
						continue;	
					}

					f.LockForDelete();
					try
					{
						File.Delete(f.Path);
					}
					catch (UnauthorizedAccessException error)
					{
						locked++;
						Event.LogException(error);
						continue;
					}
					catch (IOException error)
					{
						locked++;
						Event.LogException(error);
						continue;
					}
					
					// Reached only after a successful delete, so files that failed stay listed and
					// selected. Removing from files also fires the CollectionChanged handler
					// above.
					files.Remove(f);
					selectedFiles.Remove(f);
				}
			}
			finally
			{
				// Ends the progress display even when an exception other than the two caught types
				// leaves the loop.
				MainWindow.EndProgress();
			}

			if (locked > 0)
				Dialog.ShowInfo("Mindestens eine der ausgewählten Dateien konnte nicht gelöscht werden", "Eine oder mehrere der gewählten Dateien befinden sich gerade im Zugriff durch TTG oder ein anderes Programm und konnten nicht gelöscht werden. Bitte warten Sie einen Moment und versuchen Sie es dann erneut.");
		}

		private bool CanDeleteSelectedFiles(object parameter)
		{
			return selectedFiles.Count > 0;
		}

		public bool IsBackupCreated { get; set; }

		#endregion Methods
	}
}
