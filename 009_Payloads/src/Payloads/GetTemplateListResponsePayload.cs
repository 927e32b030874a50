/*
 * Wraps a sequence of TemplateDescription items as Templates; as an IEnumerable it may be null or
 * lazily produced.
 */
using System.Collections.Generic;

using Jalbebex.Gizmo.Web;

using Jalbebex.Everywhere.Core.Payloads.Models;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class GetTemplateListResponsePayload : Payload
    {
        public IEnumerable<TemplateDescription> Templates { get; set; }
    }
}
