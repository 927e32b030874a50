/*
 * Sealed Payload subtype carrying one SheetName string; nothing checks its value.
 */
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class CreateSheetRequestPayload : Payload
    {
        public string SheetName { get; set; }
    }
}
