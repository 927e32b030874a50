/*
 * Pairs a SheetId and StudentHash bytes with a SheetValue array, matching the fields of
 * SaveSheetValuesRequestPayload.
 */
using System;

using Jalbebex.Gizmo.Web;

using Jalbebex.Gizmo.Storage.Models;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class LoadAllSheetValuesResponsePayload : Payload
    {
        public Guid SheetId { get; set; }
        public byte[] StudentHash { get; set; }
        public SheetValue[] SheetValues { get; set; }
    }
}
