/*
 * A table row; Cells stays null until it is set or AddCell creates it.
 */
using System.Collections.ObjectModel;

namespace Jalbebex.Ttg.Smithy.Models
{
    public sealed class SmithyRow : SmithyEntity
    {
        public Collection<SmithyCell> Cells { get; set; }
    }
}
