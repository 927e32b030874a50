/*
 * Checks how SmithyService.GenerateXtraReport lays out a table. The detail band receives one
 * XRTable named by GenerateName, each row keeps its cell texts in order, and widths are shared
 * out. Fixed cells keep their width, and a Shared cell takes the width of the Fixed cell in its
 * WidthGroup. Ratio cells split what is left by their Width values.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.Smithy.Core;
using Jalbebex.Ttg.Smithy.Models;
using Jalbebex.Ttg.Smithy.Services;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    public class ReportSmithyTests
    {
        /// <summary>
        /// The cells keep their given order, which the assert on texts in the first row relies on.
        /// </summary>
        private static SmithyRow Row(params SmithyCell[] cells)
        {
            return new SmithyRow { Cells = new Collection<SmithyCell>(cells) };
        }

        [Fact]
        public void CheckedReportTableSharesTheRemainingWidthAndTheWidthOfItsGroup()
        {
            var subtitle = Row(
                new SmithyCell { Text = "Arbeitsverhalten", WidthType = SmithyWidthType.Ratio },
                new SmithyCell { Text = "immer", WidthType = SmithyWidthType.Fixed, Width = 120, WidthGroup = "Spalte1" },
                new SmithyCell { Text = "oft", WidthType = SmithyWidthType.Fixed, Width = 80, WidthGroup = "Spalte2" });
            var sentence = Row(
                new SmithyCell { Text = "Er arbeitet sorgfältig.", WidthType = SmithyWidthType.Ratio, Width = 3 },
                new SmithyCell { Text = "X", WidthType = SmithyWidthType.Ratio, Width = 1 },
                new SmithyCell { Text = "", WidthType = SmithyWidthType.Shared, WidthGroup = "Spalte2" });
            var table = new SmithyTable { Rows = new Collection<SmithyRow> { subtitle, sentence } };
            var document = new SmithyDocument
            {
                LeftMargin = 200, RightMargin = 100, TopMargin = 100, BottomMargin = 100,
                Detail = new SmithySection { Entities = new Collection<SmithyEntity> { table } }
            };

            var report = new SmithyService().GenerateXtraReport(document);

            var xrTable = (XRTable)report.Bands[BandKind.Detail].Controls.Cast<XRControl>().Single();
            Assert.Equal(SmithyService.GenerateName(table), xrTable.Name);
            var rows = xrTable.Rows.Cast<XRTableRow>().Select(r => r.Cells.Cast<XRTableCell>().ToArray()).ToArray();
            Assert.Equal(new[] { "Arbeitsverhalten", "immer", "oft" }, rows[0].Select(c => c.Text));
            // In row 0 the fixed cells take 120 + 80 = 200, and the only Ratio cell gets the rest;
            // widths are compared to two decimal places.
            Assert.Equal(xrTable.WidthF - 200, rows[0][0].WidthF, 2);
            // The empty Shared cell takes 80 from the fixed Spalte2 cell above it.
            Assert.Equal(80, rows[1][2].WidthF);
            // Row 1 leaves WidthF − 80 for the Ratio widths 3 and 1. With 480 left they get 360
            // and 120.
            Assert.Equal((xrTable.WidthF - 80) * 3 / 4, rows[1][0].WidthF, 2);
            Assert.Equal((xrTable.WidthF - 80) / 4, rows[1][1].WidthF, 2);
        }
    }
}
