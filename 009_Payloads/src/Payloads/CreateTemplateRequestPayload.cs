/*
 * Sealed Payload subtype pairing a TemplateCategory string with a TemplateName string, both
 * unchecked.
 */
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class CreateTemplateRequestPayload : Payload
    {
        public string TemplateCategory { get; set; }
        public string TemplateName { get; set; }
    }
}
