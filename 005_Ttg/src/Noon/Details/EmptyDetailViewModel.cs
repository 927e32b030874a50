using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Details
{
    /// <summary>
    /// Holds the ViewModel for the details of empty filter groups.
    /// </summary>
    public sealed class EmptyDetailViewModel : DetailViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyDetailViewModel"/> class.
        /// </summary>
        /// <param name="group">The empty filter group to handle.</param>
        public EmptyDetailViewModel(FilterGroup group) : base(group)
        {
        }

        #endregion
    }
}
