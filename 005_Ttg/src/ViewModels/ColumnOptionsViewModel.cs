/*
 * Backs a dialog that picks the parent workspace's named column layouts ("views") and arranges a
 * DevExpress grid's columns. Every grid column except the one with field name "RowHandle" is
 * wrapped in a MyGridColumn and kept in Columns, sorted by VisibleIndex. Each wrapper reads and
 * writes the real GridColumn, so hiding or moving a wrapper changes the grid at once. Setting
 * CurrentView passes the name to the parent view model and then rebuilds the wrappers from the
 * grid. The move commands treat 1 as the first position, rewrite VisibleIndex values between
 * BeginUpdate and EndUpdate, and then re-sort Columns to match.
 */
namespace Jalbebex.Ttg.ViewModels
{
	#region Using Directives

	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Input;
	using DevExpress.Xpf.Grid;
	using Engine.Diagnostics;
	using Engine.IO;
	using Engine.UI;
	using Extensions;
	using Text.Resources;

	#endregion

	public sealed class ColumnOptionsViewModel : ViewModelBase
	{
		#region Fields

		private readonly TableWorkspaceViewModel parentViewModel;
		private readonly GridControl gridControl;

		/// <summary>
		/// The wrapper selected in the list; every move command requires it to be non-null.
		/// </summary>
		private MyGridColumn currentColumn;

		private ICommand createViewCommand;
		private ICommand deleteViewCommand;
		private ICommand renameViewCommand;
		private ICommand moveColumnTopCommand;
		private ICommand moveColumnUpCommand;
		private ICommand moveColumnDownCommand;
		private ICommand moveColumnBottomCommand;
		private ICommand selectAllColumnsCommand;
		private ICommand unselectAllColumnsCommand;

		#endregion
		#region Constructors

		/// <summary>
		/// Both arguments are required; a null one fails the Release.Validate check with
		/// ArgumentNullException.
		/// </summary>
		public ColumnOptionsViewModel([NotNull] TableWorkspaceViewModel parentViewModel, [NotNull] GridControl gridControl)
		{
			Release.Validate<ArgumentNullException>(parentViewModel != null);
			Release.Validate<ArgumentNullException>(gridControl != null);

			this.parentViewModel = parentViewModel;
			this.gridControl = gridControl;

			Title = "Ansichts- und Spalteneinstellungen";

			// Sorting by the grid's VisibleIndex makes list position follow the grid's current
			// column order.
			Columns = new ObservableCollection<MyGridColumn>(
				from c in gridControl.Columns
				where c.FieldName != "RowHandle"
				orderby c.VisibleIndex
				select new MyGridColumn(c)
			);

			foreach (var column in Columns) {
				// Each delegate captures its own wrapper through this local.
				MyGridColumn localColumn = column;
				column.PropertyChanged += delegate (object s, PropertyChangedEventArgs e) {
				    // Reacts only to a column being shown; hiding a column or changing its
				    // VisibleIndex does not run this code.
				    if (e.PropertyName == "IsVisible" && localColumn.IsVisible) {
				        // The column's 1-based list position minus the hidden columns up to it;
				        // the column itself is visible, so it is never counted. With [A hidden, B
				        // visible, C just shown], C has position 3 and 1 hidden column before it,
				        // so C gets VisibleIndex 2, right after B.
				        int index = Columns.IndexOf(localColumn) + 1;

				        int marker = 0;
				        for (int i = 0; i < index; i++) {
				            if (!Columns[i].IsVisible) {
				                marker++;
				            }
				        }
				        index -= marker;

				        localColumn.VisibleIndex = index;
				    }
				};
			}
		}

		#endregion
		#region Properties

		/// <summary>
		/// The list the dialog shows; the move commands keep its order equal to the VisibleIndex
		/// order.
		/// </summary>
		public ObservableCollection<MyGridColumn> Columns { get; private set; }

		[NotNull]
		public ObservableCollection<string> AvailableViews => parentViewModel.AvailableViews;

		public string CurrentView {
			get => parentViewModel.CurrentView;
			set {
				if (parentViewModel.CurrentView != value) {

					parentViewModel.CurrentView = value;

					// Rebuilt only after the parent has switched views, so Columns reflects the
					// grid as it stands under the new view.
					Columns.Fill(
						from c in gridControl.Columns
						where c.FieldName != "RowHandle"
						orderby c.VisibleIndex
						select new MyGridColumn(c)				    					    
					);

					// The new wrappers need the same show-column handler that the constructor
					// attaches to the first set.
					foreach (var column in Columns) {
						AttachVisibilityHandler(column);
					}

					RaisePropertyChanged("CurrentView");
				}
			}
		}

		public MyGridColumn CurrentColumn {
			get => currentColumn;
			set {
				if (currentColumn != value) {
					currentColumn = value;
					RaisePropertyChanged("CurrentColumn");
				}
			}
		}

		#endregion
			#region Commands

		/// <summary>
		/// Each command is created on first use and then reused; its paired Can... method decides
		/// whether it is enabled.
		/// </summary>
		public ICommand CreateViewCommand => createViewCommand ?? (createViewCommand = new RelayCommand(CreateView, CanCreateView, "Neue Ansicht"));

		public ICommand DeleteViewCommand => deleteViewCommand ?? (deleteViewCommand = new RelayCommand(DeleteView, CanDeleteView, "Ansicht löschen"));

		public ICommand RenameViewCommand => renameViewCommand ?? (renameViewCommand = new RelayCommand(RenameView, CanRenameView, "Ansicht umbenennen"));

		public ICommand MoveColumnTopCommand => moveColumnTopCommand ?? (moveColumnTopCommand = new RelayCommand(MoveColumnTop, CanMoveColumnTop, "Spalte nach oben"));

		public ICommand MoveColumnUpCommand => moveColumnUpCommand ?? (moveColumnUpCommand = new RelayCommand(MoveColumnUp, CanMoveColumnUp, "Spalte hoch"));

		public ICommand MoveColumnDownCommand => moveColumnDownCommand ?? (moveColumnDownCommand = new RelayCommand(MoveColumnDown, CanMoveColumnDown, "Spalte runter"));

		public ICommand MoveColumnBottomCommand => moveColumnBottomCommand ?? (moveColumnBottomCommand = new RelayCommand(MoveColumnBottom, CanMoveColumnBottom, "Spalte nach unten"));

		public ICommand SelectAllColumnsCommand => selectAllColumnsCommand ?? (selectAllColumnsCommand = new RelayCommand(SelectAllColumns, CanSelectAllColumns, "Alle markieren"));

		public ICommand UnselectAllColumnsCommand => unselectAllColumnsCommand ?? (unselectAllColumnsCommand = new RelayCommand(UnselectAllColumns, CanUnselectAllColumns, "Keine markieren"));

		#endregion
		#region Methods

		private void AttachVisibilityHandler(MyGridColumn column)
		{
			// Same placement rule as in the constructor. Example: in [A visible, B hidden, C
			// hidden, D just shown], D has position 4, and B and C are hidden, so D gets 4 - 2 =
			// 2.
			column.PropertyChanged += delegate (object s, PropertyChangedEventArgs e) {
				if (e.PropertyName == "IsVisible" && column.IsVisible) {
					int index = Columns.IndexOf(column) + 1;

					int marker = 0;
					for (int i = 0; i < index; i++) {
						if (!Columns[i].IsVisible) {
							marker++;
						}
					}
					index -= marker;

					column.VisibleIndex = index;
				}
			};
		}

		#region ViewCommands

		/// <summary>
		/// Asks again until the name passes every check or the dialog is cancelled. Because
		/// inputBox is passed by ref, a rejected name reappears for editing.
		/// </summary>
		private void CreateView(object parameter)
		{
			string inputBox = String.Empty;

			while (true) {
				if (Dialog.InputBox("Bitte geben Sie eine Bezeichnung für die neue Ansicht ein.", "Bezeichnung", ref inputBox) != DialogResult.Positive) {
					inputBox = null;
					break;
				}
				// Builds a full path from the name, so any character that is not allowed in a
				// Windows file name causes a refusal.
				if (!FileSystem.IsValidPath(@"C:\" + inputBox + ".xml")) {
					Dialog.ShowInfo("Die Bezeichnung enthält unzulässige Zeichen", "Bitte geben Sie ausschließlich Zeichen ein, die in Windows-Dateinamen zulässig sind.", "Ok");
				} else if (AvailableViews.Contains(inputBox)) {
					Dialog.ShowInfo("Die Ansicht konnte nicht erstellt werden", string.Format("Eine Ansicht mit der Bezeichnung \"{0}\" existiert bereits. Bitte wählen Sie eine andere Bezeichnung.", inputBox), "Ok");
				} else if (inputBox == "Fehlzeiten") {
					Dialog.ShowInfo("Die Ansicht konnte nicht erstellt werden", String.Format("Die Bezeichnung \"{0}\" wird intern verwendet. Bitte wählen Sie eine andere Bezeichnung.", inputBox), "Ok");
                } else {
					
					break;
				}
			}

			// A null name means the dialog was cancelled. The new view becomes current before its
			// name is added to AvailableViews.
			if (inputBox != null) {
				CurrentView = inputBox;
				AvailableViews.Add(inputBox);
            }
		}

		private string GetViewsDirectory()
		{
			// The folder name is the parent's runtime type name without "ViewModel"; a parent of
			// type TableWorkspaceViewModel gives "TableWorkspace".
			string folderName = parentViewModel.GetType().Name.Replace("ViewModel", string.Empty);

			var viewsDirectory = Folder.DynamicViews;
			viewsDirectory = System.IO.Path.Combine(viewsDirectory, folderName);

			// The first time a workspace's folder is needed, it is filled by copying the folder of
			// the same name under the static views folder.
			if (!System.IO.Directory.Exists(viewsDirectory)) {
				Engine.Core.MainData.CopyDirectory(System.IO.Path.Combine(Engine.Core.RelativeFolder.StaticViews, folderName), viewsDirectory, true);
			}

			return viewsDirectory;
		}

		private void DeleteView(object parameter)
		{
			// Switches to "Standard" before the file and the list entry are removed, so the view
			// being deleted is no longer current. A view with no file on disk is only removed from
			// the list.
			if (Dialog.ShowQuestion(String.Format("Möchten Sie die Ansicht \"{0}\" wirklich löschen?", CurrentView), null, "Löschen", "Nicht löschen")) {
				var viewName = CurrentView;
				CurrentView = "Standard";

				string path = System.IO.Path.Combine(GetViewsDirectory(), viewName + ".xml");
				if (System.IO.File.Exists(path)) {
					System.IO.File.Delete(path);
				}

				AvailableViews.Remove(viewName);
			}
		}


		private void RenameView(object parameter)
		{
			// The dialog opens with the current name. Entering it unchanged is refused, because
			// that name already exists.
			string inputBox = CurrentView;

			while (true) {
				if (Dialog.InputBox("Bitte geben Sie die neue Bezeichnung für die Ansicht ein.", "Neue Bezeichnung", ref inputBox) != DialogResult.Positive) {
					inputBox = null;
					break;
				}
				if (!FileSystem.IsValidPath(@"C:\" + inputBox + ".xml")) {
					Dialog.ShowInfo("Die Bezeichnung enthält unzulässige Zeichen", "Bitte geben Sie ausschließlich Zeichen ein, die in Windows-Dateinamen zulässig sind.", Strings.Ok);
				} else if (AvailableViews.Contains(inputBox)) {
					Dialog.ShowInfo("Die Ansicht konnte nicht umbenannt werden", string.Format("Die Ansicht \"{0}\" existiert bereits. Bitte wählen Sie eine andere Bezeichnung.", inputBox), "Ok");
				} else {
					
					break;
				}
			}

			// Renaming makes the new name current and adds it, then deletes the old name's file
			// and list entry. viewName keeps the old name, which is needed after CurrentView has
			// changed.
			if (inputBox != null) {
				string viewName = CurrentView;

				CurrentView = inputBox;
				AvailableViews.Add(inputBox);


				string path = System.IO.Path.Combine(GetViewsDirectory(), viewName + ".xml");
				if (System.IO.File.Exists(path)) {
					System.IO.File.Delete(path);
				}

				AvailableViews.Remove(viewName);
			}
		}

		private bool CanCreateView(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Neither the "Standard" view nor a missing view can be deleted; CanRenameView applies the
		/// same test.
		/// </summary>
		private bool CanDeleteView(object parameter)
		{
			return CurrentView != null && CurrentView != "Standard";
		}

		private bool CanRenameView(object parameter)
		{
			return CurrentView != null && CurrentView != "Standard";
		}

		#endregion
		#region ColumnMovementCommands

		/// <summary>
		/// The chosen column gets 1 and every other column moves back by one. With A=1, B=2, C=3
		/// and C chosen, the result is C=1, A=2, B=3.
		/// </summary>
		private void MoveColumnTop(object parameter)
		{
			Release.Require(CurrentColumn != null);

			// All VisibleIndex changes are grouped so the grid applies them together at EndUpdate.
			gridControl.Columns.BeginUpdate();

			var currentColumn = CurrentColumn;
			int index = Columns.IndexOf(currentColumn);

			for (var z = 0; z < Columns.Count; z++) {
				if (z == index) {
                    Columns[z].VisibleIndex = 1;

				} else {
					Columns[z].VisibleIndex = Columns[z].VisibleIndex +1;
				}

             }

		    // Re-sorting makes list positions match the new indices. CurrentColumn is set again so
		    // the same column stays selected after the list is refilled.
		    var columns = Columns.OrderBy(c => c.VisibleIndex).ToArray();
		    Columns.Fill(columns);

		    CurrentColumn = currentColumn;
			gridControl.Columns.EndUpdate();
		}

		/// <summary>
		/// Renumbers every column from its list position and swaps the chosen column with the one
		/// before it. With [A,B,C] and C chosen at list index 2: A gets 1, B (index 1) gets 3, and
		/// C gets 2, so the order becomes A, C, B.
		/// </summary>
		private void MoveColumnUp(object parameter)
		{
			Release.Require(CurrentColumn != null);

			gridControl.Columns.BeginUpdate();

			var currentColumn = CurrentColumn;
			int index = Columns.IndexOf(currentColumn);

			for (var i = 0; i < Columns.Count; i++) {
			if (i == index - 1) {
				Columns[i].VisibleIndex = i + 2;
            } else if (i == index)
				{
					Columns[i].VisibleIndex = i;
				} else
				{
					Columns[i].VisibleIndex = i + 1;
                }
        }

			var columns = Columns.OrderBy(c => c.VisibleIndex).ToArray();
			Columns.Fill(columns);

			CurrentColumn = currentColumn;
			gridControl.Columns.EndUpdate();
		}

		/// <summary>
		/// The mirror of MoveColumnUp. With [A,B,C] and A chosen at list index 0: A gets 2, B
		/// (index 1) gets 1, and C gets 3, so the order becomes B, A, C.
		/// </summary>
		private void MoveColumnDown(object parameter)
		{
			Release.Require(CurrentColumn != null);

			gridControl.Columns.BeginUpdate();

            var currentColumn = CurrentColumn;
			int index = Columns.IndexOf(currentColumn);

            for (var i = 0; i < Columns.Count; i++) {
	            if (i == index) {
	                Columns[i].VisibleIndex = i + 2;
	            } else if (i == index + 1){
	                Columns[i].VisibleIndex = i;
	            }else {
	                Columns[i].VisibleIndex = i + 1;
	            }
	        }

            var columns = Columns.OrderBy(c => c.VisibleIndex).ToArray();
            Columns.Fill(columns);

            CurrentColumn = currentColumn;
			gridControl.Columns.EndUpdate();
		}

		/// <summary>
		/// The chosen column gets the last position and every other column moves forward by one.
		/// With a grid of 4 columns, one of them left out of Columns, and A=1, B=2, C=3 with A
		/// chosen, the result is B=1, C=2, A=3.
		/// </summary>
		private void MoveColumnBottom(object parameter)
		{
			Release.Require(CurrentColumn != null);

			gridControl.Columns.BeginUpdate();

            var currentColumn = CurrentColumn;
			int index = Columns.IndexOf(currentColumn);

            for (var i = 0; i < Columns.Count; i++)
            {
	            if (i == index)
	            {
	                // gridControl.Columns.Count counts all grid columns, including any that were
	                // left out of Columns.
	                Columns[i].VisibleIndex = gridControl.Columns.Count - 1;
                }
	            else
	            {
	                Columns[i].VisibleIndex = Columns[i].VisibleIndex - 1;
	            }
	        }

            var columns = Columns.OrderBy(c => c.VisibleIndex).ToArray();
            Columns.Fill(columns);

            CurrentColumn = currentColumn;
			gridControl.Columns.EndUpdate();
		}

		private bool CanMoveColumnTop(object parameter)
		{
			return CanMoveColumnUp(parameter);
		}

		private bool CanMoveColumnUp(object parameter)
		{
			// Only a visible column above position 1 can move up; CanMoveColumnTop uses the same
			// test.
			return CurrentColumn != null && CurrentColumn.VisibleIndex > 1 && CurrentColumn.IsVisible;
        }

		private bool CanMoveColumnDown(object parameter)
		{
			// Only a visible column whose VisibleIndex is below Columns.Count can move down;
			// CanMoveColumnBottom uses the same test.
			return CurrentColumn != null && CurrentColumn.VisibleIndex < Columns.Count && CurrentColumn.IsVisible;
		}

		private bool CanMoveColumnBottom(object parameter)
		{
			return CanMoveColumnDown(parameter);
		}

		#endregion
		#region ColumnVisibilityCommands

		private bool CanSelectAllColumns(object obj)
		{
			return true;
		}

		private void SelectAllColumns(object obj)
		{
			// Showing each column fires its show-column handler. The loops then set every column's
			// VisibleIndex to its list position plus one, first from the top and then again from
			// the bottom.
			gridControl.Columns.BeginUpdate();

			foreach (var column in Columns) {
				column.IsVisible = true;
			}

			for (var i = 0; i < Columns.Count; i++) {
				Columns[i].VisibleIndex = i + 1;
			}

			for (int i = Columns.Count - 1; i >= 0; i--) {
				Columns[i].VisibleIndex = i + 1;
			}

			gridControl.Columns.EndUpdate();
		}

		private bool CanUnselectAllColumns(object obj)
		{
			return true;
		}

		private void UnselectAllColumns(object obj)
		{
			// Hides every column and sets its VisibleIndex to -1. The show-column handlers do not
			// act, because each column is becoming hidden.
			gridControl.Columns.BeginUpdate();

			foreach (var column in Columns) {
				column.IsVisible = false;
				column.VisibleIndex = -1;
			}

			gridControl.Columns.EndUpdate();
		}

		#endregion

		#endregion
		#region MyGridColumn

		/// <summary>
		/// A thin wrapper over one GridColumn that holds no state of its own. Reads and writes go
		/// straight to the column, and PropertyChanged is raised only when a setter actually
		/// changes the value.
		/// </summary>
		public class MyGridColumn : INotifyPropertyChanged
		{
			#region Fields

			private readonly GridColumn column;

			#endregion
			#region Constructors

			public MyGridColumn(GridColumn column)
			{
				Release.Validate<ArgumentNullException>(column != null);

				this.column = column;
			}

			#endregion
			#region Events

			public event PropertyChangedEventHandler PropertyChanged;

			#endregion
			#region Properties

			public bool IsVisible
			{
				get => column.Visible;
				set {
					if (column.Visible != value) {
						column.Visible = value;
						RaisePropertyChanged("IsVisible");
					}
				}
			}

			public int VisibleIndex
			{
				get => column.VisibleIndex;
				set {
					if (column.VisibleIndex != value) {
						column.VisibleIndex = value;
						RaisePropertyChanged("VisibleIndex");
					}
				}
			}

			public object Header
			{
				get => column.Header;
				set {
					if (column.Header != value) {
						column.Header = value;
						RaisePropertyChanged("Header");
					}
				}
			}

			#endregion
			#region Methods

			private void RaisePropertyChanged(string propertyName)
			{
				// Copying the handler to a local avoids calling null if the last subscriber
				// detaches between the check and the call.
				var eventHandler = PropertyChanged;
				if (eventHandler != null) {
					eventHandler(this, new PropertyChangedEventArgs(propertyName));
				}
			}

			#endregion
		}

		#endregion
	}
}
