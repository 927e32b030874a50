/*
 * A titled category of filter groups, with selection-all commands and an expand toggle. It
 * subscribes to each added group's PropertyChanged and forwards the groups' count changes as
 * changes to its own totals. While the multi-selection flag is set, those forwarded notifications
 * are suppressed; EndMultiSelection then raises one update for the selected total. Requests to
 * show or hide a group's elements are passed on to the parent DataSelectionViewModel.
 */
namespace Jalbebex.Ttg.Noon.Transfer {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    using Jalbebex.Ttg.Engine.UI;
    using Jalbebex.Ttg.Extensions;

    public sealed class FilterCategory : INotifyPropertyChanged {
        #region Fields
        private readonly DataSelectionViewModel parent;
        private readonly ObservableCollection<FilterGroup> groups;

        private bool isMaximized;

        private ICommand selectAllCommand, unselectAllCommand, toggleCommand;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// A null params array is skipped, so the category starts empty; a null title is stored
        /// unchanged.
        /// </summary>
        public FilterCategory(DataSelectionViewModel parent, string title, params FilterGroup[] initialGroups) {
            this.parent = parent;
            this.groups = new ObservableCollection<FilterGroup>();
            if (initialGroups != null) {
                this.FillGroups(initialGroups);
            }
            Groups = new ReadOnlyObservableCollection<FilterGroup>(this.groups);
            Title = title;
        }
        #endregion Constructors

        #region Properties
        public ReadOnlyObservableCollection<FilterGroup> Groups { get; private set; }
        public string Title { get; private set; }
        /// <summary>
        /// A plain flag rather than a count, so any EndMultiSelection clears it, including one
        /// called from a group's own bulk operation.
        /// </summary>
        public bool IsMultiSelection { get; private set; }
        public bool IsMaximized {
            get { return this.isMaximized; }
            set {
                if (this.isMaximized != value) {
                    this.isMaximized = value;
                    this.RaisePropertyChanged("IsMaximized");
                }
            }
        }
        /// <summary>
        /// Taken from the first group only, not summed over all groups. Example: groups with 5 and
        /// 3 elements give 5; an empty category gives 0.
        /// </summary>
        public int TotalElementCount {
            get {
                FilterGroup group = this.groups.FirstOrDefault();
                return group == null ? 0 : group.ElementCount;
            }
        }
        /// <summary>
        /// Like the element total, this reads the first group only, so selections in later groups
        /// do not change it.
        /// </summary>
        public int TotalSelectedElementCount {
            get {
                FilterGroup group = this.groups.FirstOrDefault();
                return group == null ? 0 : group.SelectedElementCount;
            }
        }
        #endregion Properties

        #region Commands
        public ICommand SelectAllCommand { get { return this.selectAllCommand ?? (this.selectAllCommand = new RelayCommand(this.SelectAll)); } }
        public ICommand UnselectAllCommand { get { return this.unselectAllCommand ?? (this.unselectAllCommand = new RelayCommand(this.UnselectAll)); } }

        public ICommand ToggleCommand { get { return this.toggleCommand ?? (this.toggleCommand = new RelayCommand(this.Toggle)); } }
        #endregion Commands

        #region Methods

        #region Public
        /// <summary>
        /// Rejects null and groups already present, checked with Contains, so a group is never
        /// subscribed twice through this path.
        /// </summary>
        public bool AddGroup(FilterGroup group) {
            if (group == null || this.groups.Contains(group)) {
                return false;
            }
            // Subscribing before adding means the group's count changes are forwarded from the
            // moment it becomes part of the collection.
            group.PropertyChanged += this.FilterGroupPropertyChanged;
            this.groups.Add(group);
            this.RaisePropertyChanged("TotalElementCount");
            this.RaisePropertyChanged("TotalSelectedElementCount");
            return true;
        }
        public void FillGroups(IEnumerable<FilterGroup> newGroups) {
            // Reuses the array when one is passed, otherwise materializes the sequence once, so it
            // is not enumerated twice by the subscribe loop and by Fill.
            FilterGroup[] filterGroups = newGroups as FilterGroup[] ?? newGroups.ToArray();
            foreach (FilterGroup group in filterGroups) {
                group.PropertyChanged += this.FilterGroupPropertyChanged;
            }
            this.groups.Fill(filterGroups);
            this.RaisePropertyChanged("TotalElementCount");
            this.RaisePropertyChanged("TotalSelectedElementCount");
        }
        public void BeginMultiSelection() {
            this.IsMultiSelection = true;
        }
        /// <summary>
        /// Raises only the selected total, because bulk selection changes which elements are
        /// selected but not how many there are.
        /// </summary>
        public void EndMultiSelection() {
            this.IsMultiSelection = false;
            this.RaisePropertyChanged("TotalSelectedElementCount");
        }
        public void ShowElements(FilterGroup group) {
            this.parent.ShowElements(group);
        }
        public void HideElements(FilterGroup group) {
            this.parent.HideElements(group);
        }
        /// <summary>
        /// Setting IsSelected on each group selects all of that group's elements; the try/finally
        /// makes sure the multi-selection flag is cleared even if a handler throws.
        /// </summary>
        public void SelectAll() {
            try {
                this.BeginMultiSelection();
                foreach (FilterGroup group in this.groups) {
                    group.IsSelected = true;
                }
            } finally {
                this.EndMultiSelection();
            }
        }
        public void UnselectAll() {
            try {
                this.BeginMultiSelection();
                foreach (FilterGroup group in this.groups) {
                    group.IsSelected = false;
                }
            } finally {
                this.EndMultiSelection();
            }
        }
        #endregion Public

        #region Command Methods
        private void SelectAll(object parameter) {
            this.SelectAll();
        }
        private void UnselectAll(object parameter) {
            this.UnselectAll();
        }
        private void Toggle(object parameter) {
            this.IsMaximized = !this.IsMaximized;
        }
        #endregion Command Methods

        #region FilterGroup PropertyChanged
        /// <summary>
        /// Count changes are forwarded only outside multi-selection, so a bulk operation does not
        /// raise one notification for every element.
        /// </summary>
        private void FilterGroupPropertyChanged(object sender, PropertyChangedEventArgs args) {
            if (args.PropertyName == "ElementCount" && !this.IsMultiSelection) {
                this.RaisePropertyChanged("TotalElementCount");
            }
            if (args.PropertyName == "SelectedElementCount" && !this.IsMultiSelection) {
                this.RaisePropertyChanged("TotalSelectedElementCount");
            }
        }
        #endregion FilterGroup PropertyChanged

        #region Raise PropertyChanged
        /// <summary>
        /// Copying the handler to a local first means a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        private void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Raise PropertyChanged

        #endregion Methods

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged
    }
}
