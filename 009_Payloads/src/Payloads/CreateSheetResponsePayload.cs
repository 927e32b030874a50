/*
 * Sealed Payload subtype carrying a single SheetId Guid and nothing else.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class CreateSheetResponsePayload : Payload
    {
        public Guid SheetId { get; set; }
    }
}
