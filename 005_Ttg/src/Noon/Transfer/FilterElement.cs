/*
 * Abstract base for one selectable filter item, holding a title, an untyped element and a
 * selection flag. IsSelected raises PropertyChanged only when the value really changes; a group
 * listens for that to keep its own aggregate selection up to date.
 */
namespace Jalbebex.Ttg.Noon.Transfer {
    using System.ComponentModel;

    public abstract class FilterElement : INotifyPropertyChanged {
        private bool isSelected;

        #region Constructors
        protected FilterElement(string title) {
            Title = title;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Supplied by each subclass, so the base class holds no group name of its own.
        /// </summary>
        public abstract string GroupName { get; }
        public string Title { get; private set; }
        public bool IsSelected {
            get { return this.isSelected; }
            set {
                if (this.isSelected != value) {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }
        /// <summary>
        /// Stored as object; the generic subclass sets it once and reads it back cast to its type.
        /// </summary>
        public object Element { get; protected set; }
        #endregion Properties

        #region Methods

        #region Raise PropertyChanged
        /// <summary>
        /// Protected so subclasses can raise changes for their own properties; the handler is
        /// copied to a local before the null check.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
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
