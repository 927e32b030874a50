/*
 * Creates a new empty row, appends it to the table, creating the row collection on first use, and
 * returns the row. A null table returns null and creates nothing.
 */
using Jalbebex.Ttg.Smithy.Models;
using System.Collections.ObjectModel;

namespace Jalbebex.Ttg.Smithy.Extensions
{
    public static class SmithyTableExtensions
    {
        public static SmithyRow AddRow(this SmithyTable self)
        {
            if (self == null)
            {
                return null;
            }

            var row = new SmithyRow();

            if (self.Rows == null)
            {
                self.Rows = new Collection<SmithyRow>();
            }

            self.Rows.Add(row);

            return row;
        }
    }
}
