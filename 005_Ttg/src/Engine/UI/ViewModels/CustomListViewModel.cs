using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
	/// <summary>
	/// Stellt die Benutzeroberfläche für das Bearbeiten eigener Listen bereit.
	/// </summary>
	public sealed class CustomListViewModel : ViewModelBase, IClosable
	{
		/// <summary>
		/// Die Bezeichnung der Liste.
		/// </summary>
		private readonly string listName;

		/// <summary>
		/// Stellt die Einträge dieser Liste dar.
		/// </summary>
		public ObservableCollection<string> Entries { get; private set; }

		/// <summary>
		/// Enthält den Index des aktuell ausgewählten Eintrags.
		/// </summary>
		private int currentEntryIndex;

		/// <summary>
		/// Zeigt an, welcher Eintrag aktuell ausgewählt ist, oder legt diesen
		/// fest.
		/// </summary>
		public int CurrentEntryIndex
		{
			get { return currentEntryIndex; }
			set
			{
				currentEntryIndex = value;
				RaisePropertyChanged(nameof(CurrentEntryIndex));
			}
		}

		/// <summary>
		/// Ruft einen Wert ab, der anzeigt, ob diser View-Model geschlossen
		/// werden kann.
		/// </summary>
		public bool CanClose
		{
			get { return true; }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der das Hinzufügen eines Eintrags auslöst.
		/// </summary>
		private ICommand addEntryCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der das Hinzufügen eines Eintrags
		/// veranlasst.
		/// </summary>
		public ICommand AddEntryCommand
		{
			get { return addEntryCommand ?? (addEntryCommand = new RelayCommand(AddEntry)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der das Umbenennen eines Eintrags auslöst.
		/// </summary>
		private ICommand renameEntryCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der das Umbenennen eines Eintrags
		/// veranlasst.
		/// </summary>
		public ICommand RenameEntryCommand
		{
			get { return renameEntryCommand ?? (renameEntryCommand = new RelayCommand(RenameEntry, CanRenameEntry)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der das Löschen eines Eintrags auslöst.
		/// </summary>
		private ICommand deleteEntryCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der das Enfernen eines Eintrags
		/// veranlasst.
		/// </summary>
		public ICommand DeleteEntryCommand
		{
			get { return deleteEntryCommand ?? (deleteEntryCommand = new RelayCommand(DeleteEntry, CanDeleteEntry)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der das Verschieben eines Elements nach oben auslöst.
		/// </summary>
		private ICommand moveUpEntryCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der das Verschieben eines Elements nach oben auslöst.
		/// </summary>
		public ICommand MoveUpEntryCommand
		{
			get { return moveUpEntryCommand ?? (moveUpEntryCommand = new RelayCommand(MoveUpEntry, CanMoveUpEntry)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der das Verschieben eines Elements nach unten auslöst.
		/// </summary>
		private ICommand moveDownEntryCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der das Verschieben eines Elements nach unten auslöst.
		/// </summary>
		public ICommand MoveDownEntryCommand
		{
			get { return moveDownEntryCommand ?? (moveDownEntryCommand = new RelayCommand(MoveDownEntry, CanMoveDownEntry)); }
		}

		/// <summary>
		/// Initialisiert eine neue Instanz der
		/// <see cref="CustomListViewModel"/> Klasse.
		/// </summary>
		public CustomListViewModel(string listName)
		{
			Release.Validate<ArgumentNullException>(listName != null);

			this.listName = listName;
			Entries = new ObservableCollection<string>();
			LoadList();
			// Set through the field, after loading, so no change notification fires during
			// construction. -1 means nothing is selected, which keeps rename, delete and both move
			// commands disabled until the user picks an entry.
			currentEntryIndex = -1;
		}

		/// <summary>
		/// Speichert die Liste.
		/// </summary>
		public bool Close()
		{
			// Always saves and always allows closing. The file is overwritten with the current
			// entries, even when the list is empty.
			SaveList();
			return true;
		}

		/// <summary>
		/// Lädt die Liste aus einer Datei.
		/// </summary>
		private void LoadList()
		{
			string folderName = Folder.DynamicLists;
			string fileName = listName + ".lst";
			string filePath = Path.Combine(folderName, fileName);
			// If the list file is missing, a copy is attempted first. The second check covers a
			// copy that did not happen: the list then stays empty instead of ReadAllLines
			// throwing.
			if (!File.Exists(filePath))
				MainData.TryCopyFile(fileName, filePath, true);
			if (!File.Exists(filePath))
				return;
			string[] lines = File.ReadAllLines(filePath);
			foreach (string line in lines)
				Entries.Add(line);
		}

		/// <summary>
		/// Speichert die Liste in einer Datei.
		/// </summary>
		private void SaveList()
		{
			// One entry per line, the same format LoadList reads back with ReadAllLines.
			File.WriteAllLines(Path.Combine(Folder.DynamicLists, listName + ".lst"), Entries);
		}

		private void AddEntry(object parameter)
		{
			string text = string.Empty;
			// The dialog reopens with the rejected text until the user enters a name not yet in
			// the list or cancels. Duplicates are found by exact string equality.
			while (Dialog.InputBox("Eintrag hinzufügen", "Bezeichnung", ref text) == DialogResult.Positive)
			{
				if (!Entries.Contains(text))
				{
					Entries.Add(text);
					break;
				}
				else
				{
					Dialog.ShowInfo("Der Eintrag konnte nicht hinzugefügt werden",
						string.Format("Ein Eintrag mit der Bezeichnung \"{0}\" existiert bereits. Bitte geben Sie eine andere Bezeichnung ein.", text), "Ok", false);
				}
			}
		}

		private void RenameEntry(object parameter)
		{
			Release.Require(CurrentEntryIndex >= 0 && CurrentEntryIndex <= Entries.Count - 1);
			string oldText = Entries[CurrentEntryIndex];
			int index = CurrentEntryIndex;
			string text = oldText;
			while (Dialog.InputBox("Eintrag umbenennen", "Neue Bezeichnung", ref text) == DialogResult.Positive)
			{
				// Contains also matches the entry being renamed. Confirming the unchanged name
				// therefore shows the duplicate message.
				if (!Entries.Contains(text))
				{
					// Inserting first pushes the old entry one place down, and Remove then drops
					// it, so the new name keeps the old position. Example: [a, b, c], renaming b
					// at index 1 to x gives [a, x, b, c], then [a, x, c].
					Entries.Insert(index, text);
					Entries.Remove(oldText);
					// Selects the renamed entry again at its original index.
					CurrentEntryIndex = index;
					break;
				}
				else
				{
					Dialog.ShowInfo("Der Eintrag konnte nicht umbenannt werden",
						string.Format("Ein Eintrag mit der Bezeichnung \"{0}\" existiert bereits. Bitte geben Sie eine andere Bezeichnung ein.", text), "Ok", false);
				}
			}
		}

		private bool CanRenameEntry(object parameter)
		{
			return CurrentEntryIndex >= 0 && CurrentEntryIndex <= Entries.Count - 1;
		}

		private void DeleteEntry(object parameter)
		{
			Release.Require(CurrentEntryIndex >= 0 && CurrentEntryIndex <= Entries.Count - 1);
			int oldIndex = CurrentEntryIndex;
			Entries.RemoveAt(CurrentEntryIndex);
			// Keeping the index selects the entry that moved up into the gap. If the last entry
			// was removed, the new last one is selected; an empty list gives -1. Example: 3
			// entries, deleting index 2 selects index 1.
			if (Entries.Count > 0 && oldIndex < Entries.Count)
				CurrentEntryIndex = oldIndex;
			else
				CurrentEntryIndex = Entries.Count - 1;
		}

		private bool CanDeleteEntry(object parameter)
		{
			return CurrentEntryIndex >= 0 && CurrentEntryIndex <= Entries.Count - 1;
		}

		private void MoveUpEntry(object parameter)
		{
			// Index 0 cannot move up; the precondition matches CanMoveUpEntry.
			Release.Require(CurrentEntryIndex > 0 && CurrentEntryIndex <= Entries.Count - 1);
			Entries.Move(CurrentEntryIndex, CurrentEntryIndex - 1);
		}

		private bool CanMoveUpEntry(object parameter)
		{
			return CurrentEntryIndex > 0 && CurrentEntryIndex <= Entries.Count - 1;
		}

		private void MoveDownEntry(object parameter)
		{
			// The last index cannot move down; the precondition matches CanMoveDownEntry.
			Release.Require(CurrentEntryIndex >= 0 && CurrentEntryIndex < Entries.Count - 1);
			Entries.Move(CurrentEntryIndex, CurrentEntryIndex + 1);
		}

		private bool CanMoveDownEntry(object parameter)
		{
			return CurrentEntryIndex >= 0 && CurrentEntryIndex < Entries.Count - 1;
		}
	}
}
