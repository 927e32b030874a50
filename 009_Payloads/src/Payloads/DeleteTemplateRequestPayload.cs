/*
 * Sealed Payload subtype carrying a TemplateId Guid alongside TemplateCategory and TemplateName
 * strings.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class DeleteTemplateRequestPayload : Payload
    {
        public Guid TemplateId { get; set; }
        public string TemplateCategory { get; set; }
        public string TemplateName { get; set; }
    }
}
