/*
 * Appends the given cell to a row, creating the cell collection on first use. A null row returns
 * null, and a null cell is added as is.
 */
using Jalbebex.Ttg.Smithy.Models;
using System.Collections.ObjectModel;

namespace Jalbebex.Ttg.Smithy.Extensions
{
    public static class SmithyRowExtensions
    {
        public static SmithyCell AddCell(this SmithyRow self, SmithyCell cell)
        {
            if (self == null)
            {
                return null;
            }

            if (self.Cells == null)
            {
                self.Cells = new Collection<SmithyCell>();
            }

            self.Cells.Add(cell);

            return cell;
        }
    }
}
