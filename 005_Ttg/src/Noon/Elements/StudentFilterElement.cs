using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Elements
{
    /// <summary>
    /// Holds the ViewModel for a student filter element.
    /// </summary>
    public sealed class StudentFilterElement : FilterElement<Student>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StudentFilterElement"/> class.
        /// </summary>
        /// <param name="title">The title of the student filter element.</param>
        /// <param name="element">The actual student.</param>
        public StudentFilterElement(string title, Student element) : base(title, element)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the group of the item.
        /// </summary>
        public override string GroupName
        {
            // A null group name places no student element in any group, unlike subjects, which are
            // split by whether they already exist.
            get
            {
                // No grouping is needed for the students.
                return null;
            }
        }

        #endregion
    }
}
