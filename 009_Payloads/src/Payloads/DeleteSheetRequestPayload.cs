/*
 * Sealed Payload subtype carrying both a SheetId Guid and a SheetName string.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class DeleteSheetRequestPayload : Payload
    {
        public Guid SheetId { get; set; }
        public string SheetName { get; set; }
    }
}
