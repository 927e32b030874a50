/*
 * Draws a grid of thin lines into the detail band of the underlying report. Which directions are
 * drawn and the spacing between lines are exposed as report parameters. Create rebuilds the grid
 * each time it is called: it first clears the detail band if a grid was already made, then fits as
 * many whole spacing steps as the printable page area allows.
 */
using DevExpress.XtraReports.UI;
using System;

namespace Jalbebex.Ttg.Reporting
{
    public sealed class LinesTemplate : XpressTemplate, ICreatable
    {
        public LinesTemplate(Guid id)
            : base(id)
        {
            HasHorizontalLines = true;
            HasVerticalLines = true;
            // Both spacings start at 50 report units. Because the setters below drop non-positive
            // values, a positive spacing always remains, so the divisions in Create never divide
            // by zero.
            HorizontalLineDistance = 50;
            VerticalLineDistance = 50;
        }

        [ReportParameter("Horizontale Linien")]
        public bool HasHorizontalLines { get; set; }

        [ReportParameter("Vertikale Linien")]
        public bool HasVerticalLines { get; set; }

        [ReportParameter("Abstand horizontal")]
        public int HorizontalLineDistance
        {
            get => horizontalLineDistance;
            set
            {
                // Zero or negative values are ignored without error, and the previous spacing
                // stays in effect.
                if (value > 0)
                {
                    horizontalLineDistance = value;
                }
            }
        }

        [ReportParameter("Abstand vertikal")]
        public int VerticalLineDistance
        {
            get => verticalLineDistance;
            set
            {
                if (value > 0)
                {
                    verticalLineDistance = value;
                }
            }
        }

        public bool IsCreated { get; private set; }

        public void Create()
        {
            // A repeated call removes every control in the detail band, not only the lines added
            // here, before drawing again.
            if (IsCreated)
            {
                UnderlyingReport.Bands[BandKind.Detail].Controls.Clear();
                IsCreated = false;
            }

            var detailBand = UnderlyingReport.Bands[BandKind.Detail];

            if (detailBand == null)
            {
                detailBand = new DetailBand();
                UnderlyingReport.Bands.Add(detailBand);
            }

            // The usable area is the page size minus both margins in each direction, minus 10
            // further units of slack.
            var marginLeftRight = UnderlyingReport.Margins.Left + UnderlyingReport.Margins.Right;
            var marginTopBottom = UnderlyingReport.Margins.Top + UnderlyingReport.Margins.Bottom;
            var width = UnderlyingReport.PageWidth - marginLeftRight - 10;
            var height = UnderlyingReport.PageHeight - marginTopBottom - 10;

            // Integer division rounds each size down to a whole multiple of its spacing. For
            // example, a width of 1890 with spacing 50 becomes 37 * 50 = 1850, so the last line
            // falls exactly on the grid edge.
            width = (width / VerticalLineDistance) * VerticalLineDistance;
            height = (height / HorizontalLineDistance) * HorizontalLineDistance;

            if (HasHorizontalLines)
            {
                // The loop is inclusive, so a height of 1850 at spacing 50 yields 38 horizontal
                // lines, from y = 0 to y = 1850.
                for (int y = 0; y <= height; y += HorizontalLineDistance)
                {
                    var line = new XRLine();
                    detailBand.Controls.Add(line);
                    // Horizontal lines start 2 units in from the left and span the rounded width.
                    line.Left = 2;
                    line.Top = y;
                    line.LineWidth = 1;
                    line.Width = width;
                    line.Height = 1;
                }
            }

            if (HasVerticalLines)
            {
                for (int x = 0; x <= width; x += VerticalLineDistance)
                {
                    var line = new XRLine();
                    detailBand.Controls.Add(line);
                    // Vertical lines start 2 units down from the top and span the rounded height.
                    line.Left = x;
                    line.Top = 2;
                    line.LineWidth = 1;
                    line.Width = 1;
                    line.Height = height;
                    line.LineDirection = LineDirection.Vertical;
                }
            }

            IsCreated = true;
        }

        private int horizontalLineDistance;
        private int verticalLineDistance;
    }
}
