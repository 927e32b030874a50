using System.Collections.Generic;
using System.Linq;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Noon.Elements;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Details
{
    /// <summary>
    /// Holds the ViewModel for the details of text module filter groups.
    /// </summary>
    public sealed class TextModulesDetailViewModel : DetailViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextModulesDetailViewModel" /> class.
        /// </summary>
        /// <param name="filterGroup">The filter group.</param>
        public TextModulesDetailViewModel(FilterGroup filterGroup) : base(filterGroup)
        {
            // Get the categories of the filter elements.
            var categories = filterGroup.Elements.Cast<FilterElement<TextModule>>().Select(e => e.Element.Category).Distinct();

            // Prepare the view model elements for each category.
            var categoryViewModels = new List<TextModuleCategoryViewModel>();
            // Distinct runs on the category strings, so each category gets exactly one view model
            // holding all elements with that category. Every element is cast to
            // FilterElement<TextModule>, so the group must hold only such elements, otherwise the
            // cast throws. An empty group yields an empty Categories collection. The later sort
            // calls CompareTo on each Title, so a null category fails there.
            foreach (var categoryText in categories)
            {
                // Create the category for all elements of the category.
                var categoryViewModel =
                    new TextModuleCategoryViewModel(
                        filterGroup.Parent,
                        categoryText,
                        filterGroup.Elements.Cast<FilterElement<TextModule>>().Where(e => e.Element.Category == categoryText).ToArray());

                // Store the category view model in the temporary list.
                categoryViewModels.Add(categoryViewModel);
            }

            // Sort the view models.
            categoryViewModels.Sort((a, b) => a.Title.CompareTo(b.Title));

            // Store the view models in the read-only collection.
            this.Categories = new System.Collections.ObjectModel.ReadOnlyCollection<TextModuleCategoryViewModel>(categoryViewModels);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of available category view models of the filter elements.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<TextModuleCategoryViewModel> Categories { get; private set; }

        #endregion
    }
}
