/*
 * Sealed Payload subtype pairing a SheetId Guid with a NewSheetName string.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class RenameSheetRequestPayload : Payload
    {
        public Guid SheetId { get; set; }
        public string NewSheetName { get; set; }
    }
}
