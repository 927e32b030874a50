using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
    /// <summary>
    /// Storage entity of the <see cref="TemplateIndex"/> model class.
    /// </summary>
    public sealed class TemplateIndexEntity : Entity<TemplateIndex>
    {
        /// <summary>
        /// Constructs a new instance. Do not call manually, it is for internal use only.
        /// </summary>
        [Obsolete("Do not call this constructor manually, it is for internal use only.")]
        public TemplateIndexEntity()
        { }

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="templateIndex">An index from which to copy the values.</param>
        /// <exception cref="ArgumentNullException"><paramref name="templateIndex"/> is null.</exception>
        public TemplateIndexEntity(TemplateIndex templateIndex) :
            base(templateIndex,
            $"{templateIndex.SchoolState}{':'}{templateIndex.SchoolNumber}",
            $"{'*'}{templateIndex.TemplateCategory}{':'}{templateIndex.TemplateName}")
        {
            // The second string is "*" then "{TemplateCategory}:{TemplateName}", so category Exam
            // and name Final give "*Exam:Final". The leading "*" keeps it apart from
            // TemplateEntity's N-format id strings, which hold only hex digits.
            if(templateIndex == null) {
                throw new ArgumentNullException(nameof(templateIndex));
            }
        }
    }
}
