/*
 * Keeps the list of activities shown in this area and tracks which one is current. Switching
 * activities saves the old one and loads the new one when they implement IPersistent, so each
 * activity keeps its own state across switches. An import activity is not a fixed entry: it is
 * inserted at index 4 when it is selected and removed again when another activity is chosen. Two
 * events from the parent drive this class: FilesChecked switches to the import choice, and Loaded
 * clears the backup flag and reloads the current activity.
 */
namespace Jalbebex.Ttg.Noon.Stages {
    using System.Collections.ObjectModel;
    using System.Linq;

    using Jalbebex.Ttg.Engine.Core;
    using Jalbebex.Ttg.Engine.UI;
    using Jalbebex.Ttg.Noon.Activities;

    public sealed class ActivityAreaViewModel : ViewModelBase {
        private readonly NoonViewModel parent;
        private readonly ObservableCollection<ActivityViewModel> activities;
        private ActivityViewModel currentActivity;

        public ActivityAreaViewModel(NoonViewModel parent, ObservableCollection<NoonFile> files) {
            this.parent = parent;
            ChooseImportViewModel chooseImportViewModel = new ChooseImportViewModel(this.parent, this, files);
            // Raising FilesChecked on the parent always makes the import choice current, whatever
            // activity was open before.
            this.parent.FilesChecked += (s, a) => this.CurrentActivity = chooseImportViewModel;
            // Seven fixed slots, four of them null; positions matter because CurrentActivity
            // inserts an import activity by index.
            this.activities = new ObservableCollection<ActivityViewModel> {
                new ExportViewModel(this.parent, this.parent.Users),
                null,
                chooseImportViewModel,
                null,
                null,
                new AdminViewModel(this.parent),
                null
            };
            Activities = new ReadOnlyObservableCollection<ActivityViewModel>(this.activities);
            // After the parent reloads, the backup flag is cleared and only the current activity
            // is reloaded; the other activities load again when they are next selected.
            this.parent.Loaded += (s, a) => {
                chooseImportViewModel.IsBackupCreated = false;
                IPersistent persistent = this.currentActivity as IPersistent;
                if (persistent != null) {
                    persistent.Load();
                }
            };
        }

        public ReadOnlyObservableCollection<ActivityViewModel> Activities { get; private set; }
        public ActivityViewModel CurrentActivity {
            get { return this.currentActivity; }
            set {
                // Saving happens before the swap, so the outgoing activity persists its state
                // while it is still current.
                if (this.currentActivity != value) {
                    IPersistent persistent = this.currentActivity as IPersistent;
                    if (persistent != null) {
                        persistent.Save();
                    }
                    // At most one import activity sits in the list. Example: the 7 entries become
                    // 8 when a manual import is selected, then 7 again when the admin activity is
                    // chosen, because the import is removed before anything is inserted.
                    ActivityViewModel currentImport = this.activities.FirstOrDefault(a => a is ManualImportViewModel || a is AutomaticImportViewModel);
                    if (currentImport != null) {
                        this.activities.Remove(currentImport);
                    }
                    if (value is ManualImportViewModel || value is AutomaticImportViewModel) {
                        this.activities.Insert(4, value);
                    }
                    this.currentActivity = value;
                    // The incoming activity loads only after the field is updated, so it is
                    // already current when its Load runs.
                    persistent = this.currentActivity as IPersistent;
                    if (persistent != null) {
                        persistent.Load();
                    }
                    this.RaisePropertyChanged("CurrentActivity");
                }
            }
        }
    }
}
