/*
 * Sealed Payload subtype pairing a TemplateId Guid with a NewTemplateName string, which is
 * unchecked.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class RenameTemplateRequestPayload : Payload
    {
        public Guid TemplateId { get; set; }
        public string NewTemplateName { get; set; }
    }
}
