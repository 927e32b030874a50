using Jalbebex.Ttg.Noon.Transfer;
using Jalbebex.Ttg.Dialogs.ViewModels;

namespace Jalbebex.Ttg.Noon.Elements
{
    /// <summary>
    /// Holds the ViewModel for a template filter element.
    /// </summary>
    public sealed class TemplateFilterElement : FilterElement<TemplateInfo>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateFilterElement"/> class.
        /// </summary>
        /// <param name="title">The title of the template filter element.</param>
        /// <param name="element">The actual template to print.</param>
        public TemplateFilterElement(string title, TemplateInfo element) : base(title, element)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the group of the item.
        /// </summary>
        public override string GroupName
        {
            // A null group name places no template element in any group, so templates appear
            // without a group.
            get
            {
                // No grouping is needed for the student templates.
                return null;
            }
        }

        #endregion
    }
}
