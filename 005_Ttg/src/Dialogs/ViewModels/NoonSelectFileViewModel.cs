/*
 * Lists the *.ttgexp files in the Folder.Noon directory so the user can pick one, and allows
 * proceeding once a file is selected. LoadFiles fills the private collection, which the view sees
 * through the read-only Files wrapper.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public sealed class NoonSelectFileViewModel : ViewModelBase, IProceedControl
    {
        private readonly ObservableCollection<KeyValuePair<string, string>> files;
        /// <summary>
        /// Nullable so that null means no file has been chosen, which CanProceed checks.
        /// </summary>
        private KeyValuePair<string, string>? selectedFile;

        public NoonSelectFileViewModel()
        {
            files = new ObservableCollection<KeyValuePair<string, string>>();
            Files = new ReadOnlyObservableCollection<KeyValuePair<string, string>>(files);
        }

        public ReadOnlyObservableCollection<KeyValuePair<string, string>> Files { get; private set; }

        public KeyValuePair<string, string>? SelectedFile 
        { 
            get
            {
                return this.selectedFile;
            }
            set
            {
                // Raises the change notification on every assignment, even when the value is
                // unchanged.
                this.selectedFile = value;
                this.RaisePropertyChanged("SelectedFile");
            }
        }

        public void LoadFiles()
        {
            // Only the top directory is searched, not subfolders.
            var availableFiles = Directory.GetFiles(Folder.Noon, $"*.ttgexp");

            foreach (var file in availableFiles)
            {
                // The key is the bare file name for display; the value is the full path returned
                // by Directory.GetFiles.
                var fileName = Path.GetFileNameWithoutExtension(file);
                files.Add(new KeyValuePair<string, string>(fileName, file));
            }
        }

        public bool CanProceed
        {
            get { return SelectedFile.HasValue; }
        }

        public bool Proceed()
        {
            return true;
        }
    }
}
