/*
 * Pairs a SheetId Guid with a SheetNode array, the element type that
 * LoadAllSheetNodesResponsePayload also returns.
 */
using System;

using Jalbebex.Gizmo.Web;

using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class SaveSheetNodesRequestPayload : Payload
    {
        public Guid SheetId { get; set; }
        public SheetNode[] SheetNodes { get; set; }
    }
}
