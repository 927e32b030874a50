/*
 * Pairs a SheetResultId Guid with raw Content bytes; LoadSheetResultResponsePayload has the same
 * fields.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class SaveSheetResultRequestPayload : Payload
    {
        public Guid SheetResultId { get; set; }
        public byte[] Content { get; set; }
    }
}
