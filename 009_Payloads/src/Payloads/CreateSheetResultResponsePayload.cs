/*
 * Sealed Payload subtype carrying a single SheetResultId Guid and nothing else.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class CreateSheetResultResponsePayload : Payload
    {
        public Guid SheetResultId { get; set; }
    }
}
