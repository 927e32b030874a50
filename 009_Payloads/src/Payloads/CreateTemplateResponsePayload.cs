/*
 * Sealed Payload subtype carrying a single TemplateId Guid and nothing else.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class CreateTemplateResponsePayload : Payload
    {
        public Guid TemplateId { get; set; }
    }
}
