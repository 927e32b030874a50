/*
 * A titled group of filter elements with an aggregate IsSelected that is true exactly when every
 * element is selected. Setting IsSelected selects or clears all elements and asks the parent
 * category to hide the element list. The group subscribes to each element's PropertyChanged and
 * recomputes the aggregate whenever an element's selection changes. Bulk operations are bracketed
 * by the parent's Begin/EndMultiSelection so that the category does not forward a count update for
 * each element.
 */
namespace Jalbebex.Ttg.Noon.Transfer {
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    using Jalbebex.Ttg.Engine.UI;

    public sealed class FilterGroup : INotifyPropertyChanged {
        #region Fields
        private readonly ObservableCollection<FilterElement> elements;

        private bool isSelected;

        private ICommand selectAllCommand, unselectAllCommand, showElementsCommand;
        #endregion Fields

        #region Constructors
        public FilterGroup(FilterCategory parent, string title, params FilterElement[] initialElements) {
            Parent = parent;
            // Each initial element is subscribed before the collection is built, so selection
            // changes update the aggregate from the start.
            if (initialElements == null) {
                this.elements = new ObservableCollection<FilterElement>();
            } else {
                foreach (var element in initialElements) {
                    element.PropertyChanged += this.FilterElementPropertyChanged;
                }
                this.elements = new ObservableCollection<FilterElement>(initialElements);
            }
            Elements = new ReadOnlyObservableCollection<FilterElement>(this.elements);
            // Titles longer than 30 characters are shortened and the full text goes to LongTitle.
            // Example: a 35-character title becomes its first 30 characters plus "..." with
            // LongTitle holding all 35; a title of 30 characters or fewer stays unchanged with
            // LongTitle null. A null title throws here.
            Title = title.Length > 30 ? title.Substring(0, 30) + "..." : title;
            LongTitle = title.Length > 30 ? title : null;
        }
        #endregion Constructors

        #region Properties
        public FilterCategory Parent { get; private set; }
        public ReadOnlyObservableCollection<FilterElement> Elements { get; private set; }
        public string Title { get; private set; }
        public string LongTitle { get; private set; }
        /// <summary>
        /// The per-element notifications raised inside the bulk call recompute the aggregate field,
        /// and SelectAll or UnselectAll sets it again at the end, so the final value matches the
        /// requested one.
        /// </summary>
        public bool IsSelected {
            get { return this.isSelected; }
            set {
                if (this.isSelected != value) {
                    if (value) {
                        this.isSelected = true;
                        this.SelectAll();
                    } else {
                        this.isSelected = false;
                        this.UnselectAll();
                    }
                    // Every real change of the aggregate closes the element list through the
                    // category, which passes the request on to its parent.
                    this.Parent.HideElements(this);
                    this.RaisePropertyChanged("SelectedElementCount");
                }
            }
        }
        public int ElementCount { get { return this.elements.Count; } }
        /// <summary>
        /// Counted again on every read by walking all elements.
        /// </summary>
        public int SelectedElementCount { get { return this.elements.Count(e => e.IsSelected); } }
        #endregion Properties

        #region Commands
        public ICommand SelectAllCommand { get { return this.selectAllCommand ?? (this.selectAllCommand = new RelayCommand(this.SelectAll)); } }
        public ICommand UnselectAllCommand { get { return this.unselectAllCommand ?? (this.unselectAllCommand = new RelayCommand(this.UnselectAll)); } }
        public ICommand ShowElementsCommand { get { return this.showElementsCommand ?? (this.showElementsCommand = new RelayCommand(this.ShowElements)); } }
        #endregion Commands

        #region Methods

        #region Public
        /// <summary>
        /// Rejects null and duplicates; adding the element raises ElementCount, which the category
        /// forwards as a change to its element total.
        /// </summary>
        public bool AddElement(FilterElement element) {
            if (element == null || this.elements.Contains(element)) {
                return false;
            }
            element.PropertyChanged += this.FilterElementPropertyChanged;
            this.elements.Add(element);
            // All is true for an empty sequence, so adding one selected element to an empty group
            // makes the group selected, while adding an unselected element to a fully selected
            // group clears it.
            this.isSelected = this.elements.All(e => e.IsSelected);
            this.RaisePropertyChanged("ElementCount");
            this.RaisePropertyChanged("SelectedElementCount");
            this.RaisePropertyChanged("IsSelected");
            return true;
        }
        /// <summary>
        /// Each element change re-enters FilterElementPropertyChanged; the field is written once
        /// more after the loop and the changes are raised explicitly.
        /// </summary>
        public void SelectAll() {
            try {
                this.Parent.BeginMultiSelection();
                foreach (FilterElement element in this.elements) {
                    element.IsSelected = true;
                }
                this.isSelected = true;
                this.RaisePropertyChanged("IsSelected");
                this.RaisePropertyChanged("SelectedElementCount");
            } finally {
                this.Parent.EndMultiSelection();
            }
        }
        public void UnselectAll() {
            try {
                this.Parent.BeginMultiSelection();
                foreach (FilterElement element in this.elements) {
                    element.IsSelected = false;
                }
                this.isSelected = false;
                this.RaisePropertyChanged("IsSelected");
                this.RaisePropertyChanged("SelectedElementCount");
            } finally {
                this.Parent.EndMultiSelection();
            }
        }
        #endregion Public

        #region Raise PropertyChanged
        private void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Raise PropertyChanged

        #region PropertyChanged
        /// <summary>
        /// Only selection changes matter here; other element properties do not affect the aggregate
        /// or the selected count.
        /// </summary>
        private void FilterElementPropertyChanged(object sender, PropertyChangedEventArgs args) {
            if (args.PropertyName == "IsSelected") {
                this.isSelected = this.elements.All(e => e.IsSelected);
                this.RaisePropertyChanged("IsSelected");
                this.RaisePropertyChanged("SelectedElementCount");
            }
        }
        #endregion PropertyChanged

        #region Command Methods
        private void SelectAll(object parameter) {
            this.SelectAll();
        }
        private void UnselectAll(object parameter) {
            this.UnselectAll();
        }
        private void ShowElements(object parameter) {
            this.Parent.ShowElements(this);
        }
        #endregion Command Methods
        #endregion Methods

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion INotifyPropertyChanged
    }
}
