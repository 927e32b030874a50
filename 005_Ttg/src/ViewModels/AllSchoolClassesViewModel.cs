/*
 * Backs the school-class list workspace: it loads classes from the repository into SchoolClasses,
 * tracks one current class plus a multi-selection, and exposes lazily created commands for
 * creating, editing, deleting, previewing a report and opening the promotion dialog. Whenever the
 * current class changes, the outgoing class is saved if it has changes and the new one is passed
 * to Data.Active. A reload clears the current class first, then picks the active class from
 * Data.Active or else the first in the list. Deletion removes the selected classes inside one
 * opened connection while the grid's data updates are suspended.
 */
using DevExpress.XtraPrinting;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Threading;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Reporting;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.ViewModels
{
	public class AllSchoolClassesViewModel : TableWorkspaceViewModel
	{
		#region Fields

		private ObservableCollection<SchoolClass> selectedSchoolClasses;
		private SchoolClass currentSchoolClass;

		private ICommand createNewSchoolClassCommand;
		private ICommand editCurrentSchoolClassCommand;
		private ICommand deleteSelectedSchoolClassesCommand;
		private ICommand showReportPreviewCommand;
		private ICommand showPromotionCommand;

		#endregion

		#region Constructor

		public AllSchoolClassesViewModel()
		{
			SchoolClasses = new ObservableCollection<SchoolClass>();
			SelectedSchoolClasses = new ObservableCollection<SchoolClass>();

			Title = "Klassen";
			HelpId = "002";
		}

		#endregion

		#region Properties

		public ObservableCollection<SchoolClass> SchoolClasses { get; private set; }

		public ObservableCollection<SchoolClass> SelectedSchoolClasses
		{
			get { return selectedSchoolClasses; }
			set
			{
				selectedSchoolClasses = value;
				RaisePropertyChanged("SelectedSchoolClasses");
			}
		}

		public SchoolClass CurrentSchoolClass
		{
			get { return currentSchoolClass; }
			set
			{
				// Only a real change saves the outgoing class and updates Data.Active; reassigning
				// the same instance does nothing.
				if (currentSchoolClass != value)
				{
					if (currentSchoolClass != null && currentSchoolClass.HasChanged)
					{
						currentSchoolClass.Save();
					}

					currentSchoolClass = value;
					RaisePropertyChanged("CurrentSchoolClass");

					Data.Active.SetSchoolClass(currentSchoolClass);
				}
			}
		}

		#endregion

		#region Commands

		public ICommand CreateNewSchoolClassCommand
		{
			get { return createNewSchoolClassCommand ?? (createNewSchoolClassCommand = new RelayCommand(CreateNewSchoolClass, null, "Neue Klasse")); }
		}

		public ICommand EditCurrentSchoolClassCommand
		{
			get { return editCurrentSchoolClassCommand ?? (editCurrentSchoolClassCommand = new RelayCommand(EditCurrentSchoolClass, CanEditCurrentSchoolClass, "Klasse bearbeiten")); }
		}

		public ICommand DeleteSelectedSchoolClassesCommand
		{
			get { return deleteSelectedSchoolClassesCommand ?? (deleteSelectedSchoolClassesCommand = new RelayCommand(DeleteSelectedSchoolClasses, CanDeleteSelectedSchoolClasses, "Klasse(n) löschen")); }
		}

		public ICommand ShowReportPreviewCommand
		{
			get { return showReportPreviewCommand ?? (showReportPreviewCommand = new RelayCommand(ShowReportPreview, null, null)); }
		}

		public ICommand ShowPromotionCommand
		{
			get { return showPromotionCommand ?? (showPromotionCommand = new RelayCommand(p => ShowPromotion(), p => CanShowPromotion(), "Versetzung")); }
		}

		#endregion

		#region Methods (override)

		protected override void Load()
		{
			LoadSchoolClasses();
		}

		#endregion

		private void LoadSchoolClasses()
		{
			// Clearing first runs the setter's save path for any pending edits on the old class
			// before the collection is refilled.
			CurrentSchoolClass = null;
			SchoolClasses.Fill(SchoolClass.Repository);

			if (Data.Active.SchoolClass != null)
			{
				CurrentSchoolClass = Data.Active.SchoolClass;
			}
			else
			{
				CurrentSchoolClass = SchoolClasses.FirstOrDefault();
			}

			// The selection is narrowed to just the current class; with an empty list the previous
			// selection stays untouched.
			if (CurrentSchoolClass != null)
			{
				SelectedSchoolClasses.Clear();
				SelectedSchoolClasses.Add(CurrentSchoolClass);
			}
		}

		protected override void Save()
		{
			if (CurrentSchoolClass != null && CurrentSchoolClass.HasChanged)
			{
				CurrentSchoolClass.Save();
			}
		}

		private bool CanDeleteSelectedSchoolClasses(object parameter)
		{
			return SelectedSchoolClasses.Count > 0;
		}

		private void CreateNewSchoolClass(object parameter)
		{
			// A null argument means a new class; the close callback reloads the list from the
			// repository once the modal window closes.
			var viewModel = new SchoolClassViewModel(null);
			var view = new SchoolClassView();
			var childWindow = new ChildWindow(viewModel, view, Strings.Close, null, result =>
			{
				LoadSchoolClasses();
			});
			childWindow.ShowModal();
		}

		private void EditCurrentSchoolClass(object parameter)
		{
			var viewModel = new SchoolClassViewModel(CurrentSchoolClass);
			var view = new SchoolClassView();
			// No close callback here, so the list is not reloaded; the edit view model works on
			// the CurrentSchoolClass reference itself.
			var childWindow = new ChildWindow(viewModel, view, Strings.Close, null, null);
			childWindow.ShowModal();
		}

		private bool CanEditCurrentSchoolClass(object parameter)
		{
			return CurrentSchoolClass != null;
		}

		private void DeleteSelectedSchoolClasses(object parameter)
		{
			// The command parameter must be the grid control, as the cast below requires; without
			// it nothing is deleted.
			if (parameter == null)
				return;

			// The dialog title includes the selection count; any result other than Positive aborts
			// before anything is deleted.
			if (Dialog.ShowProtection("Markierte Klassen löschen (" + SelectedSchoolClasses.Count + ")",
				"Alle markierten Klassen und die dazugehörigen Schüler werden gelöscht.",
				"Löschen", "Nicht löschen") != DialogResult.Positive)
				return;

			var grid = (DevExpress.Xpf.Grid.GridControl)parameter;
			
			// Several classes get a progress dialog and a single one only a wait cursor; dynamic
			// lets both share one using block. With 3 selected, MaxValue is 3 and Value climbs to
			// 3.
			dynamic waitCursor = SelectedSchoolClasses.Count > 1 ? new WaitDialog("Klassen löschen", "Die markierten Klassen werden gelöscht...", false) : (dynamic)new WaitCursor();

			using (waitCursor)
			{
				if (waitCursor is WaitDialog)
				{
					waitCursor.MaxValue = SelectedSchoolClasses.Count;
				}

				try
				{
					// Grid refreshes are held back while rows are removed one by one; the finally
					// block closes the connection and resumes the grid even if a Delete throws.
					grid.BeginDataUpdate();

					DataAccessManager.Provider.OpenConnection(true);

					// Iterating a copy keeps the loop stable if the selection collection changes
					// while classes are removed.
					foreach (var schoolClass in SelectedSchoolClasses.ToList())
					{
						schoolClass.Delete();

						SchoolClasses.RemoveReference(schoolClass);

						if (waitCursor is WaitDialog)
						{
							waitCursor.Value++;
						}
					}
				}
				finally
				{
					DataAccessManager.Provider.CloseConnection();

					grid.EndDataUpdate();
				}
			}
		}

		private void ShowReportPreview(object parameter)
		{
			var mergedReport = new DevExpress.XtraReports.UI.XtraReport();
			// Report rows are built from the repository before the job starts and handed to it as
			// a list.
			var schoolClasses = SchoolClass.Repository.Select(s => new SchoolClassData(s)).ToList();

			var job = new PrimaryJob<bool>(() =>
			{
				var filePath = Path.Combine(Folder.DynamicListTemplates, "Klassenübersicht.repx");
				// The template is copied from the static folder only when no copy exists yet, so
				// an existing file is reused as is.
				if (!File.Exists(filePath))
				{
					MainData.CopyFile(Path.Combine(RelativeFolder.StaticListTemplates, "Klassenübersicht.repx"), filePath, true);
				}

				var report = new FileTemplate(filePath);
				report.Load();
				report.DataSource = new SchoolClassDataCollection(schoolClasses);

				// The template's rendered pages are added to an empty report, which the preview
				// window then shows.
				var pages = report.GetPages();
				mergedReport.Pages.AddRange(pages);

				PrintPreviewWindow.ShowPreview(mergedReport);

				return true;
			});

			job.Execute("Die Druckvorschau wird erstellt...");

		}

		private void ShowPromotion()
		{
			// The list is reloaded whatever result the promotion dialog closes with.
			Action<bool?> onClose = p => LoadSchoolClasses();
			Promotion.ShowDialogAsync(true, onClose);
		}

		private bool CanShowPromotion()
		{
			return true;
		}
	}
}
