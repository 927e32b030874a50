/*
 * Wraps a sequence of SheetResultDescription items as SheetResults; as an IEnumerable it may be
 * null or lazily produced.
 */
using System.Collections.Generic;

using Jalbebex.Gizmo.Web;

using Jalbebex.Everywhere.Core.Payloads.Models;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class GetSheetResultListResponsePayload : Payload
    {
        public IEnumerable<SheetResultDescription> SheetResults { get; set; }
    }
}
