using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Details
{
    /// <summary>
    /// Holds the ViewModel for the details of student filter groups.
    /// </summary>
    public sealed class StudentsDetailViewModel : DetailViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StudentsDetailViewModel"/> class.
        /// </summary>
        /// <param name="group">The student filter group to handle.</param>
        public StudentsDetailViewModel(FilterGroup group) : base(group)
        {
        }

        #endregion
    }
}
