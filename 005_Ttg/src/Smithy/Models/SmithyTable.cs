/*
 * A table as a list of rows, which SmithyService turns into a report table.
 */
using System.Collections.ObjectModel;

namespace Jalbebex.Ttg.Smithy.Models
{
    public sealed class SmithyTable : SmithyEntity
    {
        public Collection<SmithyRow> Rows { get; set; }
    }
}
