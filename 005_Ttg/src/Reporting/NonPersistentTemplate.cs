/*
 * Report template that adds nothing to XpressTemplate beyond the id constructor.
 */
using System;

namespace Jalbebex.Ttg.Reporting
{
    public class NonPersistentTemplate : XpressTemplate
    {
        public NonPersistentTemplate(Guid id)
            : base(id)
        {
        }
    }
}
