/*
 * Pairs a TemplateId Guid with raw Content bytes; LoadTemplateResponsePayload has the same fields.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class SaveTemplateRequestPayload : Payload
    {
        public Guid TemplateId { get; set; }
        public byte[] Content { get; set; }
    }
}
