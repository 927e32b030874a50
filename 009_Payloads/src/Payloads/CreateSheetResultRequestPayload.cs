/*
 * Request payload with a student hash, year, month and subject as settable properties; it adds no
 * behaviour to Payload.
 */
using Jalbebex.Gizmo.Web;

namespace Jalbebex.Everywhere.Core.Payloads
{
    public sealed class CreateSheetResultRequestPayload : Payload
    {
        public byte[] StudentHash { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public string Subject { get; set; }
    }
}
