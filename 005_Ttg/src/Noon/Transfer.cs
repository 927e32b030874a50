/*
 * Abstract view-model bases for the Noon screens: one for activities and one for details, each
 * detail bound to a single Transfer.FilterGroup.
 */
namespace Jalbebex.Ttg.Noon
{
    using System.Windows;
    using System.Windows.Controls;
    using Jalbebex.Ttg.Engine.UI;

    public abstract class ActivityViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ActivityViewModel" />.
        /// </summary>
        protected ActivityViewModel() { }
    }

    public abstract class DetailViewModel : ViewModelBase
    {
        /// <summary>
        /// The group is fixed here, because the Group setter is private and nothing else sets it.
        /// </summary>
        protected DetailViewModel(Transfer.FilterGroup group)
        {
            Group = group;
        }

        public Transfer.FilterGroup Group { get; private set; }
    }
}
