using System.Linq;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Noon.Transfer;

namespace Jalbebex.Ttg.Noon.Elements
{
    /// <summary>
    /// Holds the ViewModel for a subject filter element.
    /// </summary>
    public sealed class SubjectFilterElement : FilterElement<Subject>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SubjectFilterElement"/> class.
        /// </summary>
        /// <param name="title">The title of the subject filter element.</param>
        /// <param name="element">The actual subject.</param>
        public SubjectFilterElement(string title, Subject element) : base(title, element)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether the subject already exists.
        /// </summary>
        public bool IsExistingSubject
        {
            get
            {
                // Scans the whole subject repository on every read and caches nothing, so the
                // result follows later changes to the repository.
                return
                    Subject.Repository.Any(s => s.IsDuplicateOf(this.Element));
            }
        }

        /// <summary>
        /// Gets the name of the group of the item.
        /// </summary>
        public override string GroupName
        {
            get
            {
                // Recomputed on every read, so a subject moves from the new group to the existing
                // group as soon as a duplicate is stored.
                if (!this.IsExistingSubject)
                {
                    return "Neue Fächer";
                }

                return "Bereits vorhandene Fächer";
            }
        }

        #endregion
    }
}
