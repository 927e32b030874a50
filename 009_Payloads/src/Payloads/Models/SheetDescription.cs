/*
 * Plain sealed class, not a Payload, pairing SheetId with SheetName.
 */
using System;

namespace Jalbebex.Everywhere.Core.Payloads.Models
{
    public sealed class SheetDescription
    {
        public Guid SheetId { get; set; }
        public string SheetName { get; set; }
    }
}
