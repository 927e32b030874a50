using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Elements
{
    /// <summary>
    /// Holds the ViewModel for a text module filter element.
    /// </summary>
    public sealed class TextModuleFilterElement : FilterElement<TextModule>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextModuleFilterElement"/> class.
        /// </summary>
        /// <param name="title">The title of the text module filter element.</param>
        /// <param name="element">The actual text module.</param>
        public TextModuleFilterElement(string title, TextModule element) : base(title, element)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the group of the item.
        /// </summary>
        public override string GroupName
        {
            // A null group name places no text module in any group. Text modules are grouped by
            // category view models instead.
            get
            {
                // Never put in any group.
                return null;
            }
        }

        #endregion
    }
}
