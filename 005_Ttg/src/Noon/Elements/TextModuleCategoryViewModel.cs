using System.Collections.Generic;
using System.Linq;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Elements
{
    /// <summary>
    /// Holds the ViewModel for a category of a text module filter element.
    /// </summary>
    public sealed class TextModuleCategoryViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds the collection of text modules in the category.
        /// </summary>
        private readonly List<FilterElement<TextModule>> elements;

        /// <summary>
        /// Holds a refrence to the filter category the text module filter element is belonging to.
        /// </summary>
        private readonly FilterCategory filterCategory;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextModuleCategoryViewModel"/> class.
        /// </summary>
        /// <param name="filterCategory">The filter category the text module filter element is belonging to.</param>
        /// <param name="title">The title of the text module category.</param>
        /// <param name="elements">The text modules to add to the text module category.</param>
        public TextModuleCategoryViewModel(FilterCategory filterCategory, string title, IEnumerable<FilterElement<TextModule>> elements)
        {
            // Hold the filter category.
            this.filterCategory = filterCategory;

            // The title is the category text itself, and the detail view sorts categories by it.
            this.Title = title;

            // Store the elements.
            this.elements = new List<FilterElement<TextModule>>(elements);

            // Attach an event handler to each of the elements for changes in the selection state.
            foreach (var element in this.elements)
            {
                // The category value is derived from all elements, so any element's IsSelected
                // change has to raise IsSelected here too.
                element.PropertyChanged += (s, a) =>
                    {
                        if (a.PropertyName == nameof(FilterElement<TextModule>.IsSelected))
                        {
                            // One element has changed the selection state. Update myself.
                            this.RaisePropertyChanged(nameof(this.IsSelected));
                        }
                    };
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether all elements in the category are selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                // Only true when every element is selected. An empty category reports true, since
                // All on an empty sequence is true.
                return this.elements.All(e => e.IsSelected);
            }

            set
            {
                if (this.IsSelected != value)
                {
                    // Each element change in the loop below raises IsSelected again through the
                    // constructor handlers, so listeners also get the final value after this early
                    // notification.
                    this.RaisePropertyChanged(nameof(this.IsSelected));

                    // Wrap all in a multi-selection framework for filter groups.
                    try
                    {
                        // The element changes are grouped between BeginMultiSelection and
                        // EndMultiSelection. The finally keeps the two calls paired even if
                        // setting an element throws.
                        this.filterCategory.BeginMultiSelection();

                        // Set the selection state for all elements in the collection.
                        foreach (var element in this.elements)
                        {
                            element.IsSelected = value;
                        }
                    }
                    finally
                    {
                        this.filterCategory.EndMultiSelection();
                    }
                }
            }
        }

        #endregion
    }
}
