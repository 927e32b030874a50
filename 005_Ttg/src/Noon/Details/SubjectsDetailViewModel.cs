using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Details
{
    /// <summary>
    /// Holds the ViewModel for the details of subject filter groups.
    /// </summary>
    public sealed class SubjectsDetailViewModel : DetailViewModel
    {
        #region Constructor

        /// <summary>
        /// Indicates if the group details shall be shown.
        /// </summary>
        private bool showGroups;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubjectsDetailViewModel"/> class.
        /// </summary>
        /// <param name="group">The subject filter group to handle.</param>
        /// <param name="showGroups">Determines if the groups of the subjects are to be displayed for group information purposes.</param>
        public SubjectsDetailViewModel(FilterGroup group, bool showGroups = false) : base(group)
        {
            // Set only here, since the setter is private; it raises ShowGroups only when the value
            // differs from the default false.
            this.ShowGroups = showGroups;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the group details shall be shown.
        /// </summary>
        public bool ShowGroups
        {
            get
            {
                return this.showGroups;
            }

            private set
            {
                // The notification is raised only on a real change, so setting the same value
                // again causes no redundant update.
                if (this.showGroups != value)
                {
                    this.showGroups = value;
                    this.RaisePropertyChanged(nameof(this.ShowGroups));
                }
            }
        }

        #endregion
    }
}
