// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a report keeps its bands, controls, styles and parameters,
// saves and loads its layout as plain XML and builds plain pages of bricks; it does not render, print, export or design.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using DevExpress.Data;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UserDesigner;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : Band
    {
        public XtraReport()
        {
            Bands = new BandCollection(this);
        }

        public event EventHandler<DesignerLoadedEventArgs> DesignerLoaded;

        public event EventHandler AfterPrint;

        public event EventHandler<ParametersRequestEventArgs> ParametersRequestBeforeShow;

        public event EventHandler<ParametersRequestEventArgs> ParametersRequestSubmit;

        public override BandKind BandKind
        {
            get { return BandKind.Detail; }
        }

        public BandCollection Bands { get; }

        public object DataSource { get; set; }

        public string DataMember { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);

        public PaperKind PaperKind { get; set; } = PaperKind.Letter;

        public bool Landscape { get; set; }

        public ReportUnit ReportUnit { get; set; }

        public string PrinterName { get; set; } = string.Empty;

        public string ScriptsSource { get; set; } = string.Empty;

        public bool SnapToGrid { get; set; } = true;

        public SnappingMode SnappingMode { get; set; }

        public XRControlStyleSheet StyleSheet { get; } = new XRControlStyleSheet();

        public FormattingRuleSheet FormattingRuleSheet { get; } = new FormattingRuleSheet();

        public List<CalculatedField> CalculatedFields { get; } = new List<CalculatedField>();

        public List<Parameter> Parameters { get; } = new List<Parameter>();

        public DesignerOptions DesignerOptions { get; } = new DesignerOptions();

        public PrintingSystemBase PrintingSystem { get; } = new PrintingSystemBase();

        public PageWatermark Watermark
        {
            get { return PrintingSystem.Watermark; }
        }

        public List<Page> Pages
        {
            get { return PrintingSystem.Pages; }
        }

        public int PageWidth
        {
            get { return Landscape ? PaperSize.Height : PaperSize.Width; }
        }

        public int PageHeight
        {
            get { return Landscape ? PaperSize.Width : PaperSize.Height; }
        }

        /// <summary>
        /// Only A4, A5, A3 and Legal have their own sizes here; any other PaperKind gets Letter,
        /// whereas DevExpress uses each kind's own size. For tenths of a millimetre the size is
        /// multiplied by 2.54 and rounded, so A4 gives 2101 x 2969.
        /// </summary>
        private Size PaperSize
        {
            get
            {
                // Sizes in 1/100 inch.
                var size = PaperKind == PaperKind.A4 ? new Size(827, 1169)
                    : PaperKind == PaperKind.A5 ? new Size(583, 827)
                    : PaperKind == PaperKind.A3 ? new Size(1169, 1654)
                    : PaperKind == PaperKind.Legal ? new Size(850, 1400)
                    : new Size(850, 1100);
                if (ReportUnit == ReportUnit.TenthsOfAMillimeter)
                    size = new Size((int)Math.Round(size.Width * 2.54), (int)Math.Round(size.Height * 2.54));
                return size;
            }
        }

        // The data row the bands are being filled from while the document is built.
        internal object CurrentRow { get; private set; }

        internal object GetFieldValue(string name)
        {
            object value;
            TryGetFieldValue(name, out value);
            return value;
        }

        internal bool TryGetFieldValue(string name, out object value)
        {
            value = null;
            if (CurrentRow == null || string.IsNullOrEmpty(name))
                return false;
            // "Field!Format" gives the value formatted with the .NET format string after the "!".
            var bang = name.IndexOf('!');
            var format = bang < 0 ? null : name.Substring(bang + 1);
            name = bang < 0 ? name : name.Substring(0, bang);
            var typedList = DataSource as ITypedList;
            var properties = typedList != null ? typedList.GetItemProperties(null) : TypeDescriptor.GetProperties(CurrentRow);
            // A field is found by its name, else by the display name the data source gives it.
            var displayNames = DataSource as IDisplayNameProvider;
            var property = properties.Find(name, true) ?? properties.Cast<PropertyDescriptor>().FirstOrDefault(p => displayNames != null
                && string.Equals(displayNames.GetFieldDisplayName(new[] { p.Name }), name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
                return false;
            value = property.GetValue(CurrentRow);
            if (format != null && value is IFormattable)
                value = ((IFormattable)value).ToString(format, null);
            return true;
        }

        public XRControl FindControl(string name, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return Bands.SelectMany(band => band.AllControls<XRControl>()).FirstOrDefault(control => string.Equals(control.Name, name, comparison));
        }

        public void SaveLayout(string path)
        {
            using (var stream = File.Create(path))
                SaveLayout(stream);
        }

        public void SaveLayout(Stream stream)
        {
            LayoutSerializer.Save(this, stream);
        }

        public void SaveLayoutToXml(string path)
        {
            SaveLayout(path);
        }

        public void SaveLayoutToXml(Stream stream)
        {
            SaveLayout(stream);
        }

        public void LoadLayout(string path)
        {
            using (var stream = File.OpenRead(path))
                LoadLayout(stream);
        }

        public void LoadLayout(Stream stream)
        {
            LayoutSerializer.Load(this, stream);
        }

        public void LoadLayoutFromXml(string path)
        {
            LoadLayout(path);
        }

        public void LoadLayoutFromXml(Stream stream, bool unused)
        {
            // The second argument is ignored in this stub.
            LoadLayout(stream);
        }

        internal void RaiseDesignerLoaded(DesignerLoadedEventArgs args)
        {
            DesignerLoaded?.Invoke(this, args);
        }

        public void ModifyDocument(Action<IDocumentModifier> modify)
        {
            modify(new DocumentModifier(this));
        }

        // Builds the pages: each band's controls become bricks, placed band after band, a new page when a band does not fit.
        public void CreateDocument()
        {
            Pages.Clear();
            PrintingSystem.EditingFields.Clear();
            var rows = DataSource is IEnumerable && !(DataSource is string)
                ? ((IEnumerable)DataSource).Cast<object>().ToList()
                : new List<object> { DataSource };
            CurrentRow = rows.FirstOrDefault();
            var builder = new PageBuilder(this);
            builder.Place(Bands[BandKind.ReportHeader]);
            // Group headers are placed once, highest Level first, before all detail rows, and
            // group footers once after them. DevExpress instead repeats them for each group of
            // rows.
            foreach (var header in Bands.OfType<GroupHeaderBand>().OrderByDescending(band => band.Level))
                builder.Place(header);
            var rowCount = rows.Count;
            for (var row = 0; row < rowCount; row++)
            {
                CurrentRow = rows[row];
                builder.Place(Bands[BandKind.Detail], row == 0, row == rowCount - 1);
            }
            foreach (var footer in Bands.OfType<GroupFooterBand>())
                builder.Place(footer);
            builder.Place(Bands[BandKind.ReportFooter]);
            builder.Finish();
            CurrentRow = null;
            PrintingSystem.RaiseAfterBuildPages();
        }

        public void Print()
        {
            // This only builds the pages and raises AfterPrint; unlike DevExpress, nothing is sent
            // to a printer.
            CreateDocument();
            AfterPrint?.Invoke(this, EventArgs.Empty);
        }

        public bool? PrintDialog()
        {
            // There is no printer dialog here: the dialog counts as cancelled.
            return false;
        }

        public void ShowPreviewDialog()
        {
            // No preview window opens here. Both parameter events fire back to back with the
            // parameters unchanged, whereas DevExpress shows the preview and raises the submit
            // event only when the user submits.
            var information = Parameters.Select(parameter => new ParameterInfo(parameter)).ToArray();
            ParametersRequestBeforeShow?.Invoke(this, new ParametersRequestEventArgs(information));
            ParametersRequestSubmit?.Invoke(this, new ParametersRequestEventArgs(information));
        }

        public void ExportToPdf(string path)
        {
            // Each export in this stub throws NotSupportedException instead of writing the file.
            throw ExportNotAvailable("PDF");
        }

        public void ExportToPdf(string path, PdfExportOptions options)
        {
            throw ExportNotAvailable("PDF");
        }

        public void ExportToPdf(Stream stream)
        {
            throw ExportNotAvailable("PDF");
        }

        public void ExportToRtf(string path)
        {
            throw ExportNotAvailable("RTF");
        }

        public void ExportToRtf(string path, RtfExportOptions options)
        {
            throw ExportNotAvailable("RTF");
        }

        public void ExportToHtml(Stream stream)
        {
            throw ExportNotAvailable("HTML");
        }

        public void ExportToImage(Stream stream, ImageExportOptions options)
        {
            throw ExportNotAvailable("Bild");
        }

        private static NotSupportedException ExportNotAvailable(string format)
        {
            return new NotSupportedException("Der Export als " + format + " ist nicht verfügbar.");
        }

        private sealed class PageBuilder
        {
            private readonly XtraReport report;
            private readonly float contentHeight;
            private CompositeBrick content;
            private float y;
            private bool pendingBreak;

            public PageBuilder(XtraReport report)
            {
                this.report = report;
                contentHeight = report.PageHeight - report.Margins.Top - report.Margins.Bottom;
            }

            private float FooterHeight
            {
                get
                {
                    var footer = report.Bands[BandKind.PageFooter];
                    return footer != null && footer.Visible ? footer.HeightF : 0f;
                }
            }

            public void Place(Band band, bool first = true, bool last = true)
            {
                if (band == null || !band.Visible)
                    return;
                var breakBefore = band.PageBreak == PageBreak.BeforeBand || (band.PageBreak == PageBreak.BeforeBandExceptFirstEntry && !first);
                // Unlike DevExpress, a band keeps its set height and is never grown or split. It
                // moves to a new page when it would reach into the page footer. For example,
                // Letter portrait with margins of 100 gives a content height of 900. With a page
                // footer 50 high, a band 40 high at y = 870 would end at 910, which is past 850,
                // so it starts a new page. At y = 0 the band stays, however tall it is.
                if (content == null || pendingBreak || (y > 0 && (breakBefore || y + band.HeightF > contentHeight - FooterHeight)))
                    NewPage();
                pendingBreak = false;
                var writeInfo = new XRWriteInfo();
                PlaceControls(band, y, writeInfo);
                y += band.HeightF;
                var breakAfter = band.PageBreak == PageBreak.AfterBand || (band.PageBreak == PageBreak.AfterBandExceptLastEntry && !last);
                pendingBreak = writeInfo.PageBreaks.Count > 0 || breakAfter;
            }

            private void PlaceControls(Band band, float top, XRWriteInfo writeInfo)
            {
                foreach (var control in band.Controls)
                {
                    if (!control.Visible)
                        continue;
                    var pageBreak = control as XRPageBreak;
                    if (pageBreak != null)
                    {
                        pageBreak.WriteContentTo(writeInfo);
                        continue;
                    }
                    var brick = control.CreateBrick();
                    brick.Location = new PointF(brick.Location.X, brick.Location.Y + top);
                    content.InnerBricks.Add(brick);
                }
            }

            private void NewPage()
            {
                Finish();
                var margins = report.Margins;
                var page = new Page(new SizeF(report.PageWidth, report.PageHeight), new MarginsF(margins.Left, margins.Right, margins.Top, margins.Bottom));
                content = new CompositeBrick
                {
                    Location = new PointF(margins.Left, margins.Top),
                    Size = new SizeF(report.PageWidth - margins.Left - margins.Right, contentHeight)
                };
                page.InnerBricks.Add(content);
                report.Pages.Add(page);
                y = 0;
                var header = (PageHeaderBand)report.Bands[BandKind.PageHeader];
                // Of the PrintOn settings only NotWithReportHeader is honoured, and only on the
                // first page when a ReportHeader band exists; DevExpress handles the other
                // settings too.
                var skip = header != null && report.Pages.Count == 1 && header.PrintOn == PrintOnPages.NotWithReportHeader
                    && report.Bands[BandKind.ReportHeader] != null;
                if (header != null && header.Visible && !skip)
                {
                    PlaceControls(header, 0, new XRWriteInfo());
                    y = header.HeightF;
                }
            }

            public void Finish()
            {
                if (content == null)
                    return;
                var footer = report.Bands[BandKind.PageFooter];
                if (footer != null && footer.Visible)
                    PlaceControls(footer, contentHeight - footer.HeightF, new XRWriteInfo());
                content = null;
            }
        }

        private sealed class DocumentModifier : IDocumentModifier
        {
            private readonly XtraReport report;

            public DocumentModifier(XtraReport report)
            {
                this.report = report;
            }

            public void AddPages(IEnumerable<Page> pages)
            {
                report.Pages.AddRange(pages.ToArray());
            }
        }
    }
}
