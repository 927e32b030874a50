/*
 * Pairs one SheetId Guid with a SheetNodeIds Guid array, which starts out null.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class DeleteSheetNodesRequestPayload : Payload
    {
        public Guid SheetId { get; set; }
        public Guid[] SheetNodeIds { get; set; }
    }
}
