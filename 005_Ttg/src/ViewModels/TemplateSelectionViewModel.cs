/*
 * Lets the user build an ordered list of template files out of those found under a directory. The
 * available templates are read from disk once into a read-only list. The composed list is an
 * observable collection edited through three lazily created commands, and each command's
 * can-execute check follows the current selections or count. Proceed stores the composition in a
 * static list shared by every instance, and the next instance starts from that stored list,
 * dropping entries whose file no longer exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Dialogs.ViewModels;

namespace Jalbebex.Ttg.ViewModels
{
	public sealed class TemplateSelectionViewModel : ViewModelBase, IProceedControl
    {
        /// <summary>
        /// Static, so it outlives each view model; it is only written by Proceed and read in the
        /// constructor.
        /// </summary>
        private static readonly List<TemplateInfo> lastComposedTemplates;

        private readonly List<TemplateInfo> availableTemplates;

        private ICommand addTemplateCommand;
        private ICommand removeTemplateCommand;
        private ICommand removeAllTemplatesCommand;


        static TemplateSelectionViewModel()
        {
            lastComposedTemplates = new List<TemplateInfo>();
        }


        /// <summary>
        /// The guard names DirectoryNotFoundException for a missing directory; matching files are
        /// searched in all subdirectories.
        /// </summary>
        public TemplateSelectionViewModel(string directory, string extension)
        {
            Release.Require<DirectoryNotFoundException>(DiskProxy.DirectoryExists(directory), null);

            // The pattern is "*" plus the extension, so ".txt" becomes "*.txt"; each found path is
            // wrapped in a TemplateInfo.
            this.availableTemplates = new List<TemplateInfo>(DiskProxy.GetFiles(directory, "*" + extension, SearchOption.AllDirectories).Select(t => new TemplateInfo(t)));

            // Wraps the private list rather than copying it, so callers cannot add or remove
            // entries.
            this.AvailableTemplates = new ReadOnlyCollection<TemplateInfo>(this.availableTemplates);

            // Each remembered entry is checked against the disk, so a file deleted since the last
            // Proceed is left out without notice.
            this.ComposedTemplates = new ObservableCollection<TemplateInfo>(lastComposedTemplates.Where(t => DiskProxy.FileExists(t.Path)));
        }


        #region Properties nach außen
        public ReadOnlyCollection<TemplateInfo> AvailableTemplates { get; private set; }

        public TemplateInfo SelectedAvailableTemplate { get; set; }

        public ObservableCollection<TemplateInfo> ComposedTemplates { get; private set; }

        public TemplateInfo SelectedComposedTemplate { get; set; }

        public bool CanProceed
        {
            get { return this.ComposedTemplates.Count > 0; }
        }

        public ICommand AddTemplateCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                return this.addTemplateCommand ??
                       (this.addTemplateCommand = new RelayCommand(this.AddTemplate, this.CanAddTemplate, null));
            }
        }

        public ICommand RemoveTemplateCommand
        {
            get
            {
                return this.removeTemplateCommand ??
                       (this.removeTemplateCommand = new RelayCommand(this.RemoveTemplate, this.CanRemoveTemplate, null));
            }
        }

        public ICommand RemoveAllTemplatesCommand
        {
            get
            {
                return this.removeAllTemplatesCommand ??
                       (this.removeAllTemplatesCommand = new RelayCommand(this.RemoveAllTemplates, this.CanRemoveAllTemplates, null));
            }
        }
        #endregion

        #region Methoden nach innen
        /// <summary>
        /// Adds the selected available template without a duplicate check, so the same template can
        /// appear several times in the composition.
        /// </summary>
        private void AddTemplate(object parameter)
        {
            this.ComposedTemplates.Add(this.SelectedAvailableTemplate);
        }

        private bool CanAddTemplate(object parameter)
        {
            return this.SelectedAvailableTemplate != null;
        }

        /// <summary>
        /// Collection Remove drops only the first matching entry, so each call removes one of
        /// several duplicates.
        /// </summary>
        private void RemoveTemplate(object parameter)
        {
            this.ComposedTemplates.Remove(this.SelectedComposedTemplate);
        }

        private bool CanRemoveTemplate(object parameter)
        {
            return this.SelectedComposedTemplate != null;
        }

        private void RemoveAllTemplates(object parameter)
        {
            this.ComposedTemplates.Clear();
        }

        private bool CanRemoveAllTemplates(object parameter)
        {
            return this.ComposedTemplates.Count > 0;
        }
        #endregion

        #region Methoden nach außen
        /// <summary>
        /// Clearing before AddRange replaces the stored composition instead of appending to it, and
        /// the order of the composed list is kept.
        /// </summary>
        public bool Proceed()
        {
            lastComposedTemplates.Clear();
            lastComposedTemplates.AddRange(this.ComposedTemplates);

            return true;
        }
        #endregion
    }
}
