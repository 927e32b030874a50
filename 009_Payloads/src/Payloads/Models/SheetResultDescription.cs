/*
 * Plain sealed class, not a Payload, holding SheetResultId plus int Year and Month and a Subject
 * string.
 */
using System;

namespace Jalbebex.Everywhere.Core.Payloads.Models
{
    public sealed class SheetResultDescription
    {
        public Guid SheetResultId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public string Subject { get; set; }
    }
}
