using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Details
{
    /// <summary>
    /// Holds the ViewModel for the details of template filter groups.
    /// </summary>
    public sealed class TemplatesDetailViewModel : DetailViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplatesDetailViewModel"/> class.
        /// </summary>
        /// <param name="group">The template filter group to handle.</param>
        public TemplatesDetailViewModel(FilterGroup group) : base(group)
        {
        }

        #endregion
    }
}
