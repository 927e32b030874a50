using System;
using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Gizmo.Storage.Entities
{
    /// <summary>
    /// Storage entity of the <see cref="Template"/> model class.
    /// </summary>
    public sealed class TemplateEntity : Entity<Template>
    {
        /// <summary>
        /// Constructs a new instance. Do not call manually, it is for internal use only.
        /// </summary>
        [Obsolete("Do not call this constructor manually, it is for internal use only.")]
        public TemplateEntity()
        { }

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="template">A template from which to copy properties from.</param>
        /// <exception cref="ArgumentNullException"><paramref name="template"/> is null.</exception>
        public TemplateEntity(Template template) :
            base(template, $"{template.SchoolState}{':'}{template.SchoolNumber}", $"{template.TemplateId:N}")
        {
            // The base receives "{SchoolState}:{SchoolNumber}" and the template id in "N" format,
            // which is 32 hex digits with no hyphens, so all templates of one school share the
            // first string.
            if(template == null) {
                throw new ArgumentNullException(nameof(template));
            }
        }
    }
}
