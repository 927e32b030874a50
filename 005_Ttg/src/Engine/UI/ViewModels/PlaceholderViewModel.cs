/*
 * Edits a list of placeholder strings kept one per line in a file under the dynamic data folder,
 * seeding that file from the main data when it is missing. The list is read into Entries when the
 * model is built and written back only when Close runs. Commands add, rename, delete and reorder
 * entries around the selected index. Each command has a check that enables it only when the index
 * points at an entry valid for that action. Add and rename reject text that is already in the
 * list.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
    public sealed class PlaceholderViewModel : ViewModelBase, IClosable
    {
        private int currentEntryIndex;
        private ICommand addEntryCommand;
        private ICommand renameEntryCommand;
        private ICommand deleteEntryCommand;
        private ICommand moveUpEntryCommand;
        private ICommand moveDownEntryCommand;

        public PlaceholderViewModel()
        {
            Entries = new ObservableCollection<string>();
            LoadList();
            // No entry is selected at first, so rename, delete and both moves start disabled.
            currentEntryIndex = -1;
        }

        public ObservableCollection<string> Entries { get; private set; }

        public int CurrentEntryIndex
        {
            get { return currentEntryIndex; }
            set
            {
                currentEntryIndex = value;
                RaisePropertyChanged("CurrentEntryIndex");
            }
        }

        // implements IClosable
        public bool CanClose
        {
            get { return true; }
        }

        public ICommand AddEntryCommand
        {
            // Commands are built on first access and then reused.
            get { return addEntryCommand ?? (addEntryCommand = new RelayCommand(AddEntry)); }
        }

        public ICommand RenameEntryCommand
        {
            get { return renameEntryCommand ?? (renameEntryCommand = new RelayCommand(RenameEntry, CanRenameEntry)); }
        }

        public ICommand DeleteEntryCommand
        {
            get { return deleteEntryCommand ?? (deleteEntryCommand = new RelayCommand(DeleteEntry, CanDeleteEntry)); }
        }

        public ICommand MoveUpEntryCommand
        {
            get { return moveUpEntryCommand ?? (moveUpEntryCommand = new RelayCommand(MoveUpEntry, CanMoveUpEntry)); }
        }

        public ICommand MoveDownEntryCommand
        {
            get { return moveDownEntryCommand ?? (moveDownEntryCommand = new RelayCommand(MoveDownEntry, CanMoveDownEntry)); }
        }

        // implements IClosable
        public bool Close()
        {
            SaveList();
            return true;
        }

        // gets the filename/path of the list, and copies the file to the document folder if it does not exist
        private string GetPath()
        {
            // Every read and write goes through this path, so a deleted file is copied back before
            // the list is loaded or saved.
            string path = Path.Combine(Folder.DynamicData, "Placeholders.lst");
            if (!File.Exists(path))
            {
                MainData.CopyFile("Placeholders.lst", path, true);
            }
            return path;
        }

        // loads the list from the list file into memory
        private void LoadList()
        {
            string path = GetPath();
            // If no file exists even after the copy, the list just stays empty.
            if (File.Exists(path))
            {
                foreach (string entry in File.ReadAllLines(path))
                {
                    Entries.Add(entry);
                }
            }
        }

        private void SaveList()
        {
            // Writes all entries in their current order, one per line, replacing the file's
            // contents.
            File.WriteAllLines(GetPath(), Entries);
        }

        private void AddEntry(object parameter)
        {
            string text = string.Empty;
            // The dialog keeps reopening with the text last typed until the user cancels or enters
            // text not yet in the list. An empty string is accepted once if the list holds none.
            while (Dialog.InputBox("Platzhalter hinzufügen", "Inhalt", ref text) == DialogResult.Positive)
            {
                if (!Entries.Contains(text))
                {
                    Entries.Add(text);
                    break;
                }
                Dialog.ShowInfo("Der Eintrag konnte nicht hinzugefügt werden", String.Format("Ein Eintrag mit der Bezeichnung \"{0}\" existiert bereits. Bitte geben Sie eine andere Bezeichnung ein.", text), "Ok");
            }
        }

        // handles the executing event of the RenameEntryCommand
        private void RenameEntry(object parameter)
        {
            Release.Require(CurrentEntryIndex >= 0 && CurrentEntryIndex <= (Entries.Count - 1));
            string text = Entries[CurrentEntryIndex];
            while (Dialog.InputBox("Platzhalter ändern", "Neuer Inhalt", ref text) == DialogResult.Positive)
            {
                // The entry being renamed is still in the list, so confirming the unchanged text
                // is reported as a duplicate too.
                if (!Entries.Contains(text))
                {
                    Entries[CurrentEntryIndex] = text;
                    break;
                }
                string message = String.Format("Ein Eintrag mit der Bezeichnung \"{0}\" existiert bereits. Bitte geben Sie eine andere Bezeichnung ein.", text);
                Dialog.ShowInfo("Der Eintrag konnte nicht umbenannt werden", message, Strings.Ok);
            }
        }

        // handles the check enabled event of the RenameEntryCommand
        private bool CanRenameEntry(object parameter)
        {
            return CurrentEntryIndex >= 0 && CurrentEntryIndex <= (Entries.Count - 1);
        }

        // handles the executing event of the DeleteEntryCommand
        private void DeleteEntry(object parameter)
        {
            Release.Require(CurrentEntryIndex >= 0 && CurrentEntryIndex <= (Entries.Count - 1));
            int currentEntryIndex_ = CurrentEntryIndex;
            Entries.RemoveAt(CurrentEntryIndex);
            // Keeps the selection at the same position, which now holds the following entry, or
            // falls back to the new last entry. For example, deleting index 2 of three entries
            // selects index 1, and deleting the only entry leaves −1, meaning no selection.
            if (Entries.Count > 0 && currentEntryIndex_ < Entries.Count)
            {
                CurrentEntryIndex = currentEntryIndex_;
            }
            else
            {
                CurrentEntryIndex = Entries.Count - 1;
            }
        }

        // handles the check enabled event of the DeleteEntryCommand
        private bool CanDeleteEntry(object parameter)
        {
            return CurrentEntryIndex >= 0 && CurrentEntryIndex <= (Entries.Count - 1);
        }

        // handles the executing event of the MoveUpEntryCommand
        private void MoveUpEntry(object parameter)
        {
            Release.Require(CurrentEntryIndex > 0 && CurrentEntryIndex <= (Entries.Count - 1));
            // This method does not update CurrentEntryIndex after moving the item.
            Entries.Move(CurrentEntryIndex, CurrentEntryIndex - 1);
        }

        // handles the check enabled event of the MoveUpEntryCommand
        private bool CanMoveUpEntry(object parameter)
        {
            // Index 0 is excluded because the first entry has nowhere to move up; the move-down
            // check likewise excludes the last entry.
            return CurrentEntryIndex > 0 && CurrentEntryIndex <= (Entries.Count - 1);
        }

        // handles the executing event of the MoveDownEntryCommand
        private void MoveDownEntry(object parameter)
        {
            Release.Require(CurrentEntryIndex >= 0 && CurrentEntryIndex < (Entries.Count - 1));
            Entries.Move(CurrentEntryIndex, CurrentEntryIndex + 1);
        }

        // handles the check enabled event of the MoveDownEntryCommand
        private bool CanMoveDownEntry(object parameter)
        {
            return CurrentEntryIndex >= 0 && CurrentEntryIndex < (Entries.Count - 1);
        }
    }
}
