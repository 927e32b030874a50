/*
 * Wraps a sequence of SheetDescription items as Sheets; as an IEnumerable it may be null or lazily
 * produced.
 */
using System.Collections.Generic;

using Jalbebex.Gizmo.Web;

using Jalbebex.Everywhere.Core.Payloads.Models;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class GetSheetListResponsePayload : Payload
    {
        public IEnumerable<SheetDescription> Sheets { get; set; }
    }
}
