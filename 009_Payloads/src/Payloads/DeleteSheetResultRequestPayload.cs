/*
 * Carries StudentHash bytes, a SheetResultId Guid, int Year and Month, and a Subject string; none
 * of them is checked.
 */
using System;

using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class DeleteSheetResultRequestPayload : Payload
    {
        public byte[] StudentHash { get; set; }
        public Guid SheetResultId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public string Subject { get; set; }
    }
}
