/*
 * Wraps an ImportViewModel to synchronise from a file produced by the stationary installation. The
 * import is preset to full mode with documentation and report, and the first student is
 * preselected. StartImport runs the import behind a wait dialog. Close allows the dialog to close
 * only when at least one student and one subject are selected.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Jalbebex.Ttg.BusinessLogicLayer.Models;
	using Jalbebex.Ttg.Data;
	using Jalbebex.Ttg.Engine.BusinessLogicLayer;
	using Jalbebex.Ttg.Engine.Core;
	using Jalbebex.Ttg.Engine.Diagnostics;
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.ViewModels;

	public sealed class SyncViewModel : ViewModelBase, IClosable
	{
		private readonly ImportViewModel importViewModel;

		public SyncViewModel(MainWindowViewModel mainViewModel, string path, out bool succeeded)
		{
			Release.Validate<ArgumentNullException>(mainViewModel != null);
			// The path must name an existing file, or FileNotFoundException is raised.
			Release.Require<FileNotFoundException>(File.Exists(path));

			// The out flag is passed through from the import. On failure the constructor stops
			// early, leaving no handler attached, no presets applied and no title set.
			this.importViewModel = new ImportViewModel(path, out succeeded);

			if (!succeeded)
				return;

			// Re-raises CanClose whenever the import command's executability changes.
			this.importViewModel.StartImportCommand.CanExecuteChanged += (s, a) => { this.RaisePropertyChanged(nameof(this.CanClose)); };

			this.importViewModel.ImportMode = ImportMode.Full;
			this.importViewModel.ImportDocumentation = true;
			this.importViewModel.ImportReport = true;

			// Guarded because the file may contain no students.
			if (this.importViewModel.SelectionViewModel.Students.Count > 0)
			{
				this.importViewModel.SelectionViewModel.Students[0].IsSelected = true;
				this.importViewModel.SelectionViewModel.Students[0].IsExpanded = false;
			}

			this.Title = "Synchronisation mit stationärer Installation";
		}

		public IEnumerable<HierarchicalWrapper<object>> Students => this.importViewModel.SelectionViewModel.Students;

		public void StartImport()
		{
			if (this.importViewModel.StartImportCommand.CanExecute(null))
			{
				using (new WaitDialog("TLH to Go wird synchronisiert..."))
				{
					// The wait dialog stays visible for the whole run and is removed when the
					// using block disposes it.
					this.importViewModel.StartImportCommand.Execute(false);
				}
			}
		}

		#region IClosable members

		public bool CanClose => true;

		public bool Close()
		{
			List<BusinessObject> selectedObjects = this.importViewModel.SelectionViewModel.GetSelectedBusinessObjects();
			List<Student> students = selectedObjects.Where(o => o is Student).Cast<Student>().ToList();
			List<Subject> subjects = selectedObjects.Where(o => o is Subject).Cast<Subject>().ToList();

			// Requires at least one Student and at least one Subject among the selected objects.
			// Otherwise the user is told and the dialog stays open.
			bool succeeded = (students.Count > 0 && subjects.Count > 0);

			if (!succeeded)
				Dialog.ShowInfo("Bitte wählen Sie mindestens einen Schüler und ein Fach aus.", null);

			return succeeded;
		}

		#endregion
	}
}
