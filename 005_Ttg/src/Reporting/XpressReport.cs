/*
 * Builds one printable report by merging six band templates into a single XtraReport, and then
 * prints, previews, exports or adjusts it. Create loads each XpressTemplate and moves its detail
 * controls into a matching band of the owned report: report header, page header, report footer,
 * page footer, detail, and a grading-block group header. Along the way it also copies styles,
 * formatting rules, scripts, calculated fields, page settings and parameters, and then fits the
 * margins to the printer. Set the template properties and DataSource before calling Create. A
 * second call clears the controls, calculated fields and scripts left by the earlier build. The
 * other methods read or change the built report, mostly its detail band.
 */
namespace Jalbebex.Ttg.Reporting
{
    using Engine;
    using Engine.Core;
    using Engine.Diagnostics;
    using Engine.IO;
    using Engine.Security;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.Parameters;
    using DevExpress.XtraReports.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Wraps an XtraReport behind IReport; the templates and DataSource are inputs, and Create
    /// turns them into the wrapped report's bands.
    /// </summary>
    public sealed class XpressReport : IReport, ICreatable
    {
        /// <summary>
        /// The report every method works on; callers outside the class can reach its bands and
        /// controls directly.
        /// </summary>
        public readonly XtraReport underlyingReport;

        public XpressReport()
        {
            // All later margin numbers are in tenths of a millimetre, so a margin of 50 means 5
            // mm.
            this.underlyingReport = new XtraReport(){ReportUnit = ReportUnit.TenthsOfAMillimeter, PaperKind = PaperKind.A4, SnapToGrid = false};
        }

        public ITemplate DefaultHeaderTemplate { get; set; }

        public ITemplate DefaultFooterTemplate { get; set; }

        public ITemplate HeaderFirstPageTemplate { get; set; }

        public ITemplate FooterLastPageTemplate { get; set; }

        public ITemplate GradesBlockTemplate { get; set; }

        /// <summary>
        /// The detail template supplies the detail band, any group header and footer bands, paper
        /// size, orientation, margins, watermark and parameters, and in ShowPreview the properties
        /// exposed as parameters.
        /// </summary>
        public ITemplate DetailTemplate { get; set; }

        public object DataSource { get; set; }

        /// <summary>
        /// Set by Create at its end; when true, the next Create clears the earlier build before
        /// rebuilding.
        /// </summary>
        public bool IsCreated { get; private set; }

        public bool IsCenteringEnabled { get; set; }

        public void Create()
        {
            var useCachedReport = false;
            var cachePath = default(string);

            // True only when all six templates are set.
            var theresTemplates = this.HeaderFirstPageTemplate != null
                && this.DefaultHeaderTemplate != null
                && this.GradesBlockTemplate != null
                && this.DetailTemplate != null
                && this.DefaultFooterTemplate != null
                && this.FooterLastPageTemplate != null;
            theresTemplates = false;
            if (theresTemplates)
            {
                // The cache file name comes from the template paths, and its freshness is checked
                // against the newest template write time.
                cachePath = this.GetCachePath();
                if (cachePath != null && this.CheckTemplates())
                {
                    if (File.Exists(cachePath))
                    {
                        var modificationTimestamp = this.GetModificationTimestamp();
                        var cacheInfo = new FileInfo(cachePath);
                        if (modificationTimestamp <= cacheInfo.LastWriteTimeUtc.Ticks)
                        {
                            this.underlyingReport.LoadLayout(cachePath);
                            this.underlyingReport.DataSource = this.DataSource;
                            useCachedReport = true;
                        }
                    }
                }
                else
                {
                    theresTemplates = false;
                }
            }

            // This branch builds the report from the templates.
            if (!useCachedReport)
            {
                // Bands are kept for reuse, but their controls, calculated fields and scripts are
                // cleared so that a rebuild does not stack them on top of the last build.
                if (this.IsCreated)
                {
                    // Remove previous controls
                    this.underlyingReport.Bands[BandKind.ReportHeader].Controls.Clear();
                    this.underlyingReport.Bands[BandKind.PageHeader].Controls.Clear();
                    this.underlyingReport.Bands[BandKind.ReportFooter].Controls.Clear();
                    this.underlyingReport.Bands[BandKind.PageFooter].Controls.Clear();
                    this.underlyingReport.Bands[BandKind.Detail].Controls.Clear();
                    foreach (Band groupBand in this.underlyingReport.Bands)
                    {
                        if (groupBand is GroupHeaderBand)
                        {
                            groupBand.Controls.Clear();
                        }

                        if (groupBand is GroupFooterBand)
                        {
                            groupBand.Controls.Clear();
                        }
                    }

                    // Calculated fields and scripts are cleared because CopyTemplateToBand and
                    // CopyControls only ever append to them.
                    this.underlyingReport.CalculatedFields.Clear();
                    this.underlyingReport.ScriptsSource = string.Empty;
                    this.IsCreated = false;
                }

                // The data source is bound before any band is filled, so the copied controls and
                // calculated fields belong to a report that already has its data.
                this.underlyingReport.DataSource = this.DataSource;

                // Each band is looked up first and created only if missing, so a rebuild reuses
                // the bands created by the first Create.
                var headerFirstPageBand = this.underlyingReport.Bands[BandKind.ReportHeader];
                if (headerFirstPageBand == null)
                {
                    headerFirstPageBand = new ReportHeaderBand();
                    this.underlyingReport.Bands.Add(headerFirstPageBand);
                }

                var defaultHeaderBand = (PageHeaderBand)this.underlyingReport.Bands[BandKind.PageHeader];
                if (defaultHeaderBand == null)
                {
                    // This page header is suppressed on the page that carries the report header.
                    defaultHeaderBand = new PageHeaderBand {PrintOn = PrintOnPages.NotWithReportHeader};
                    this.underlyingReport.Bands.Add(defaultHeaderBand);
                }

                var defaultFooterBand = (ReportFooterBand)this.underlyingReport.Bands[BandKind.ReportFooter];
                if (defaultFooterBand == null)
                {
                    // The report footer is pushed to the bottom of the last page.
                    defaultFooterBand = new ReportFooterBand {PrintAtBottom = true};
                    this.underlyingReport.Bands.Add(defaultFooterBand);
                }

                var footerLastPageBand = (PageFooterBand)this.underlyingReport.Bands[BandKind.PageFooter];
                if (footerLastPageBand == null)
                {
                    // The page footer is left out of the page that carries the report footer.
                    footerLastPageBand = new PageFooterBand {PrintOn = PrintOnPages.NotWithReportFooter};
                    this.underlyingReport.Bands.Add(footerLastPageBand);
                }

                var itemDataBand = this.underlyingReport.Bands[BandKind.Detail];
                if (itemDataBand == null)
                {
                    itemDataBand = new DetailBand();
                    this.underlyingReport.Bands.Add(itemDataBand);
                }

                // The detail template is copied first and is the only one copied with its group
                // bands. A group header named Notenblockbereich in that template therefore already
                // exists when the next line looks for it, and it is reused instead of duplicated.
                CopyTemplateToBand((XpressTemplate)this.DetailTemplate, itemDataBand, true);

                // Finds an existing grading-block group header by name, or null.
                var gradingBlockGroupHeaderBand = (from b in this.underlyingReport.Bands.Cast<Band>() where b is GroupHeaderBand select b).Where(b => b.Name == "Notenblockbereich").ToArray().FirstOrDefault();

                if (this.DetailTemplate != null)
                {
                    // Page settings follow the detail template; the other templates do not affect
                    // paper, orientation or margins.
                    this.underlyingReport.PaperKind = ((XpressTemplate)this.DetailTemplate).UnderlyingReport.PaperKind;
                    this.underlyingReport.Landscape = ((XpressTemplate)this.DetailTemplate).UnderlyingReport.Landscape;

                    // Converts from hundredths of an inch to tenths of a millimetre by multiplying
                    // by 2.54, so a 100 margin becomes 254, which is 25.4 mm.
                    if (((XpressTemplate)this.DetailTemplate).UnderlyingReport.ReportUnit == ReportUnit.HundredthsOfAnInch)
                    {
                        var report = ((XpressTemplate)this.DetailTemplate).UnderlyingReport;
                        this.underlyingReport.Margins = new Margins(Convert.ToInt32(report.Margins.Left * 2.54f), Convert.ToInt32(report.Margins.Right * 2.54f), Convert.ToInt32(report.Margins.Top * 2.54f), Convert.ToInt32(report.Margins.Bottom * 2.54f));
                    }
                    else
                    {
                        this.underlyingReport.Margins = ((XpressTemplate)this.DetailTemplate).UnderlyingReport.Margins;
                    }

                    // The watermark is copied in place into the existing watermark object.
                    this.underlyingReport.Watermark.CopyFrom(((XpressTemplate)this.DetailTemplate).UnderlyingReport.Watermark);

                    // Template parameters are added only when no parameter of that name exists
                    // yet. On a rebuild the parameters from the first build stay and are not
                    // replaced.
                    foreach (var parameter in ((XpressTemplate)this.DetailTemplate).UnderlyingReport.Parameters)
                    {
                        if (!this.underlyingReport.Parameters.Any(p => p.Name == parameter.Name))
                        {
                            this.underlyingReport.Parameters.Add(parameter);
                        }
                    }
                }

                // The right margin from the detail template is kept for centering in
                // CorrectMargins. It is set to 0 while the four header and footer templates are
                // copied, then to 50 afterwards.
                var orgRightMargin = this.underlyingReport.Margins.Right;
                this.underlyingReport.Margins.Right = 0;
                CopyTemplateToBand((XpressTemplate)this.HeaderFirstPageTemplate, headerFirstPageBand);
                CopyTemplateToBand((XpressTemplate)this.DefaultHeaderTemplate, defaultHeaderBand);
                // FooterLastPageTemplate fills the report footer band printed at the bottom of the
                // last page, and DefaultFooterTemplate fills the page footer band.
                CopyTemplateToBand((XpressTemplate)this.FooterLastPageTemplate, defaultFooterBand);
                CopyTemplateToBand((XpressTemplate)this.DefaultFooterTemplate, footerLastPageBand);
                // Created with level 0 when neither an earlier build nor the detail template
                // supplied a band with this name.
                if (gradingBlockGroupHeaderBand == null)
                {
                    gradingBlockGroupHeaderBand = new GroupHeaderBand {Name = "Notenblockbereich", Level = 0};
                    this.underlyingReport.Bands.Add(gradingBlockGroupHeaderBand);
                }

                CopyTemplateToBand((XpressTemplate)this.GradesBlockTemplate, gradingBlockGroupHeaderBand);

                // Sets the right margin to 50, which is 5 mm, before CorrectMargins may centre it
                // or raise it to the printer's hard margin.
                this.underlyingReport.Margins.Right = 50;
                this.CorrectMargins(orgRightMargin);

                ((XRControl)this.underlyingReport.Report).Name = "Report";

                if (theresTemplates)
                {
                    this.underlyingReport.SaveLayout(cachePath);
                }
            }

            // A document is generated only when the detail template is ICreatable; otherwise the
            // report is just laid out.
            if (this.DetailTemplate is ICreatable)
            {
                Report.CreateDocument(this.underlyingReport);
            }

            this.IsCreated = true;
        }

        /// <summary>
        /// True only when all six templates can be loaded from a path, which the timestamp check
        /// needs.
        /// </summary>
        private bool CheckTemplates()
        {
            return this.HeaderFirstPageTemplate is ILoadable
                && this.DefaultHeaderTemplate is ILoadable
                && this.GradesBlockTemplate is ILoadable
                && this.DetailTemplate is ILoadable
                && this.DefaultFooterTemplate is ILoadable
                && this.FooterLastPageTemplate is ILoadable;
        }

        /// <summary>
        /// Returns the newest last-write time, in UTC ticks, of the six template files, so a cache
        /// counts as current only if it was written after every template.
        /// </summary>
        private long GetModificationTimestamp()
        {
            // templates are set since it was already checked
            var t1ModID = new FileInfo(((ILoadable)this.HeaderFirstPageTemplate).Path).LastWriteTimeUtc.Ticks;
            var t2ModID = new FileInfo(((ILoadable)this.DefaultHeaderTemplate).Path).LastWriteTimeUtc.Ticks;
            var t3ModID = new FileInfo(((ILoadable)this.GradesBlockTemplate).Path).LastWriteTimeUtc.Ticks;
            var t4ModID = new FileInfo(((ILoadable)this.DetailTemplate).Path).LastWriteTimeUtc.Ticks;
            var t5ModID = new FileInfo(((ILoadable)this.DefaultFooterTemplate).Path).LastWriteTimeUtc.Ticks;
            var t6ModID = new FileInfo(((ILoadable)this.FooterLastPageTemplate).Path).LastWriteTimeUtc.Ticks;
            // Max picks the latest of the six tick values.
            return new[] {t1ModID, t2ModID, t3ModID, t4ModID, t5ModID, t6ModID}.Max();
        }

        /// <summary>
        /// Builds a cache file path in Folder.DynamicCache named after an MD5 hash of the
        /// concatenated template paths. The same set of paths always maps to the same file.
        /// </summary>
        private string GetCachePath()
        {
            var t1 = this.HeaderFirstPageTemplate as ILoadable;
            var t2 = this.DefaultHeaderTemplate as ILoadable;
            var t3 = this.GradesBlockTemplate as ILoadable;
            var t4 = this.DetailTemplate as ILoadable;
            var t5 = this.DefaultFooterTemplate as ILoadable;
            var t6 = this.FooterLastPageTemplate as ILoadable;
            // Without a loadable detail template there is no cache path.
            if (t4 == null)
            {
                return null;
            }

            // A missing optional template adds an empty string to the hashed text. BitConverter
            // gives hex pairs joined by dashes, which the next line removes.
            var hashBase = BitConverter.ToString(Md5.Generate((t1 != null ? t1.Path : string.Empty) + (t2 != null ? t2.Path : string.Empty) + (t3 != null ? t3.Path : string.Empty) + t4.Path + (t5 != null ? t5.Path : string.Empty) + (t6 != null ? t6.Path : string.Empty)));
            return Path.Combine(Folder.DynamicCache, hashBase.Replace("-", string.Empty) + ".repx");
        }

        /// <summary>
        /// Optionally centres the page horizontally, then raises each margin to at least the
        /// printer's hard margin. Nothing changes when no hard margins are returned.
        /// </summary>
        private void CorrectMargins(int originalRightMargin)
        {
            // The returned tuple is read as left, right, top and bottom, in that order.
            var margins = Printer.GetHardMargins();
            if (margins == null)
            {
                return;
            }

            if (this.IsCenteringEnabled)
            {
                // Averages the current left margin with the detail template's original right
                // margin. For example, left 200 and original right 100 both become 150.
                var horizontalCenterXOffset = (this.underlyingReport.Margins.Left + originalRightMargin) / 2;
                this.underlyingReport.Margins.Left = horizontalCenterXOffset;
                this.underlyingReport.Margins.Right = horizontalCenterXOffset;
            }

            // Each margin is raised only if it is below the hard margin, rounding half away from
            // zero, so a hard margin of 12.5 becomes 13.
            if (this.underlyingReport.Margins.Left < margins.Item1)
            {
                this.underlyingReport.Margins.Left = Convert.ToInt32(Math.Round(margins.Item1, MidpointRounding.AwayFromZero));
            }

            if (this.underlyingReport.Margins.Right < margins.Item2)
            {
                this.underlyingReport.Margins.Right = Convert.ToInt32(Math.Round(margins.Item2, MidpointRounding.AwayFromZero));
            }

            if (this.underlyingReport.Margins.Top < margins.Item3)
            {
                this.underlyingReport.Margins.Top = Convert.ToInt32(Math.Round(margins.Item3, MidpointRounding.AwayFromZero));
            }

            if (this.underlyingReport.Margins.Bottom < margins.Item4)
            {
                this.underlyingReport.Margins.Bottom = Convert.ToInt32(Math.Round(margins.Item4, MidpointRounding.AwayFromZero));
            }
        }

        /// <summary>
        /// Loads and creates the template, then moves the controls of its detail band into the
        /// given band and copies that band's height. When copyGroupBands is true, it also maps the
        /// template's group header and footer bands by position onto the target report. The
        /// template's calculated fields are always appended. A null template leaves the band
        /// unchanged.
        /// </summary>
        private static void CopyTemplateToBand(XpressTemplate template, Band band, bool copyGroupBands = false)
        {
            if (template == null)
            {
                return;
            }

            // The template report is read before Load and Create run, and its bands are read only
            // after them.
            var templateReport = template.UnderlyingReport;
            if (template is ILoadable)
            {
                ((ILoadable)template).Load();
            }

            if (template is ICreatable)
            {
                ((ICreatable)template).Create();
            }

            // Group bands are collected in the template's band order, and index i of the template
            // maps to index i of the target report.
            var groupHeaderBands = (from b in templateReport.Bands.Cast<Band>() where b is GroupHeaderBand select b).ToArray();
            var groupFooterBands = (from b in templateReport.Bands.Cast<Band>() where b is GroupFooterBand select b).ToArray();

            // Only the template's detail band supplies content; other bands in a template are not
            // copied, apart from group bands when requested.
            var detailBand = templateReport.Bands[BandKind.Detail];
            if (detailBand != null)
            {
                CopyControls(detailBand, band);
                band.HeightF = detailBand.HeightF;
            }

            // Existing group headers in the target are reused in order, and new ones are added
            // only when the template has more.
            if (copyGroupBands && groupHeaderBands.Length > 0)
            {
                var oldGroupHeaderBands = (from b in band.Report.Bands.Cast<Band>() where b is GroupHeaderBand select b).ToArray();

                for (var i = 0; i < groupHeaderBands.Length; i++)
                {
                    var sourceGroupHeaderBand = (GroupHeaderBand)groupHeaderBands[i];
                    GroupHeaderBand destGroupHeaderBand;
                    if (i < oldGroupHeaderBands.Length)
                    {
                        destGroupHeaderBand = (GroupHeaderBand)oldGroupHeaderBands[i];
                    }
                    else
                    {
                        destGroupHeaderBand = new GroupHeaderBand();
                        band.Report.Bands.Add(destGroupHeaderBand);
                    }

                    CopyControls(sourceGroupHeaderBand, destGroupHeaderBand);
                    // Headers are renamed Gruppenkopf_1, Gruppenkopf_2 and so on by position,
                    // except those named Notenblockbereich or Sonstiges, which keep their names.
                    // This lets Create find the grading block by name.
                    destGroupHeaderBand.Name = sourceGroupHeaderBand.Name != "Notenblockbereich" && sourceGroupHeaderBand.Name != "Sonstiges" ? "Gruppenkopf_" + (i + 1) : sourceGroupHeaderBand.Name;
                    destGroupHeaderBand.Height = sourceGroupHeaderBand.Height;
                    destGroupHeaderBand.RepeatEveryPage = sourceGroupHeaderBand.RepeatEveryPage;
                    destGroupHeaderBand.Visible = sourceGroupHeaderBand.Visible;
                    // The level is stored in Tag for now and applied in a second pass, once all
                    // headers have been copied.
                    destGroupHeaderBand.Tag = sourceGroupHeaderBand.Level;
                }

                // The second pass covers every group header in the report. A header whose Tag is
                // null gets level 0 through GetValueOrDefault.
                oldGroupHeaderBands = (from b in band.Report.Bands.Cast<Band>() where b is GroupHeaderBand select b).ToArray();
                foreach (var source in oldGroupHeaderBands)
                {
                    var groupHeaderBand = (GroupHeaderBand)source;
                    groupHeaderBand.Level = ((int?)groupHeaderBand.Tag).GetValueOrDefault();
                }
            }

            // Footers are matched by position like the headers, are always named Gruppenfuß_1,
            // Gruppenfuß_2 and so on, and keep the level they already have.
            if (copyGroupBands && groupFooterBands.Length > 0)
            {
                var oldGroupFooterBands = (from b in band.Report.Bands.Cast<Band>() where b is GroupFooterBand select b).ToArray();

                for (var i = 0; i < groupFooterBands.Length; i++)
                {
                    var sourceGroupFooterBand = (GroupFooterBand)groupFooterBands[i];
                    GroupFooterBand destGroupFooterBand;
                    if (i < oldGroupFooterBands.Length)
                    {
                        destGroupFooterBand = (GroupFooterBand)oldGroupFooterBands[i];
                    }
                    else
                    {
                        destGroupFooterBand = new GroupFooterBand();
                        band.Report.Bands.Add(destGroupFooterBand);
                    }

                    CopyControls(sourceGroupFooterBand, destGroupFooterBand);
                    destGroupFooterBand.Name = "Gruppenfuß_" + (i + 1);
                    destGroupFooterBand.Height = sourceGroupFooterBand.Height;
                    destGroupFooterBand.RepeatEveryPage = sourceGroupFooterBand.RepeatEveryPage;
                    destGroupFooterBand.Visible = sourceGroupFooterBand.Visible;
                    destGroupFooterBand.PrintAtBottom = sourceGroupFooterBand.PrintAtBottom;
                }
            }

            // Calculated fields are appended without a check for duplicate names, which is why
            // Create clears them before a rebuild.
            if (template.UnderlyingReport.CalculatedFields.Count > 0)
            {
                var destReport = band.Report as XtraReport;
                if (destReport != null)
                {
                    foreach (var calculatedField in template.UnderlyingReport.CalculatedFields)
                    {
                        destReport.CalculatedFields.Add(calculatedField);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the print dialog by default; with false, prints straight away.
        /// </summary>
        public void Print(bool showPrintDialog = true)
        {
            if (showPrintDialog)
            {
                this.underlyingReport.PrintDialog();
            }
            else
            {
                this.underlyingReport.Print();
            }
        }

        /// <summary>
        /// Exports the current report as a PDF file to the given path.
        /// </summary>
        public void Save(string path)
        {
            this.underlyingReport.ExportToPdf(path);
        }

        /// <summary>
        /// Exposes each DetailTemplate property marked with ReportParameterAttribute as a report
        /// parameter titled by the attribute and seeded with the property's current value. When the
        /// user submits, it writes the values back to the template and rebuilds the report with
        /// Create before showing the preview dialog.
        /// </summary>
        public void ShowPreview()
        {
            // Maps each created Parameter object back to the property it came from, so both
            // handlers can find the property behind a parameter.
            var parameters = new Dictionary<Parameter, PropertyInfo>();
            foreach (var p in this.DetailTemplate.GetType().GetProperties())
            {
                var attr = (ReportParameterAttribute)p.GetCustomAttributes(typeof(ReportParameterAttribute), true).FirstOrDefault();
                if (attr != null)
                {
                    var prm = new Parameter {Name = attr.Title, Value = p.GetValue(this.DetailTemplate, null)};
                    parameters.Add(prm, p);
                    this.underlyingReport.Parameters.Add(prm);
                }
            }

            // Picks a checkbox editor for bool properties and a whole-number spin editor for int
            // properties; parameters not in the map are skipped.
            this.underlyingReport.ParametersRequestBeforeShow += (s, a) =>
            {
                foreach (var info in a.ParametersInformation)
                {
                    var prm = info.Parameter;
                    PropertyInfo op;
                    if (!parameters.TryGetValue(prm, out op))
                    {
                        continue;
                    }

                    if (op.PropertyType == typeof(bool))
                    {
                        info.Editor = new DevExpress.XtraEditors.CheckEdit { Text = string.Empty };
                    }

                    if (op.PropertyType == typeof(int))
                    {
                        info.Editor = new DevExpress.XtraEditors.SpinEdit { Properties = { IsFloatValue = false } };
                    }
                }
            };
            // Writes each mapped parameter value back to its template property, then calls Create
            // so that the preview shows the rebuilt report.
            this.underlyingReport.ParametersRequestSubmit += (s, a) =>
            {
                foreach (var info in a.ParametersInformation)
                {
                    var prm = info.Parameter;
                    PropertyInfo op;
                    if (!parameters.TryGetValue(prm, out op))
                    {
                        continue;
                    }

                    var value = prm.Value;

                    // A spin editor gives a decimal, so for int properties the value is converted
                    // before SetValue. For example, 3m becomes 3.
                    if (op.PropertyType == typeof(int) && value is decimal)
                    {
                        value = Convert.ToInt32(value);
                    }

                    op.SetValue(this.DetailTemplate, value, null);
                }

                this.Create();
            };
            this.underlyingReport.ShowPreviewDialog();
        }

        /// <summary>
        /// Binds the current DataSource again, regenerates the document and returns its pages as an
        /// array.
        /// </summary>
        public Page[] GetPages()
        {
            this.underlyingReport.DataSource = this.DataSource;
            Report.CreateDocument(this.underlyingReport);
            return this.underlyingReport.Pages.ToArray();
        }

        /// <summary>
        /// Changes the font size of every leaf control in the detail band by step points, recursing
        /// into containers.
        /// </summary>
        public void ChangeFontSize(float step)
        {
            foreach (var c in this.underlyingReport.Bands[BandKind.Detail].Controls)
            {
                ChangeControlFontSize((XRControl)c, step);
            }
        }

        /// <summary>
        /// Returns detail-band controls whose names start with TTGx, ordered by name as text, so
        /// TTGx10 sorts before TTGx2.
        /// </summary>
        public IList<XRControl> GetMovableControls()
        {
            return (from XRControl c in this.underlyingReport.Bands[BandKind.Detail].Controls where c.Name.StartsWith("TTGx") orderby c.Name select c).ToList();
        }

        /// <summary>
        /// Same as GetMovableControls, but for the group footer band that BandKind.GroupFooter
        /// returns; gives an empty array when there is none.
        /// </summary>
        public IEnumerable<XRControl> GetMovableControlsInFooter()
        {
            if (this.underlyingReport.Bands[BandKind.GroupFooter] == null)
            {
                return new XRControl[] { };
            }

            return (from XRControl c in this.underlyingReport.Bands[BandKind.GroupFooter].Controls where c.Name.StartsWith("TTGx") orderby c.Name select c).ToList();
        }

        /// <summary>
        /// Moves one band's controls into another band. It first merges the source report's
        /// formatting rules and styles into the destination by name, keeping whichever was there
        /// first. Scripts are appended only for detail, header and footer bands, so group bands add
        /// no script.
        /// </summary>
        private static void CopyControls(XRControl sourceBand, XRControl destBand)
        {
            // Throws ArgumentNullException when either band is null.
            Release.Validate<ArgumentNullException>(sourceBand != null);
            Release.Validate<ArgumentNullException>(destBand != null);

            if (((XtraReport)sourceBand.Report).FormattingRuleSheet.Count > 0)
            {
                var destinationReport = (XtraReport)destBand.Report;
                foreach (var rule in ((XtraReport)sourceBand.Report).FormattingRuleSheet)
                {
                    if (destinationReport.FormattingRuleSheet[rule.Name] == null)
                    {
                        destinationReport.FormattingRuleSheet.Add(rule);
                    }
                }
            }

            if (((XtraReport)sourceBand.Report).StyleSheet.Count > 0)
            {
                var destinationReport = (XtraReport)destBand.Report;
                foreach (XRControlStyle controlStyle in ((XtraReport)sourceBand.Report).StyleSheet)
                {
                    if (destinationReport.StyleSheet[controlStyle.Name] == null)
                    {
                        destinationReport.StyleSheet.Add(controlStyle);
                    }
                }
            }

            // The destination loses its existing controls, so each band holds only the most
            // recently copied template's controls.
            destBand.Controls.Clear();
            // Takes a snapshot of the control list before AddRange, so the loop does not run over
            // a collection that is changing.
            var controls = sourceBand.Controls.Cast<XRControl>().ToArray();
            destBand.Controls.AddRange(controls);

            // Each script is followed by a newline, so scripts from several templates build up one
            // after another in ScriptsSource.
            if (destBand is DetailBand || destBand is ReportHeaderBand || destBand is PageHeaderBand || destBand is ReportFooterBand || destBand is PageFooterBand)
            {
                var script = ((XtraReport)sourceBand.Report).ScriptsSource;
                if (!string.IsNullOrWhiteSpace(script))
                {
                    var destinationReport = (XtraReport)destBand.Report;
                    destinationReport.ScriptsSource += (script + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Recurses to leaf controls and changes only their font, keeping name, style and unit, so
        /// a 10 point font with step -1 becomes 9 points. Containers keep their own font. Leaves
        /// whose names start with Kompetenz are skipped. A null control does nothing.
        /// </summary>
        public static void ChangeControlFontSize(XRControl control, float step)
        {
            if (control == null)
            {
                return;
            }

            // A control with no children counts as a leaf, which is the only kind whose font is
            // changed.
            if (control.Controls.Count == 0)
            {
                if (!control.Name.StartsWith("Kompetenz"))
                {
                    control.Font = new Font(control.Font.Name, control.Font.Size + step, control.Font.Style, control.Font.Unit);
                }

                return;
            }

            foreach (var c in control.Controls)
            {
                ChangeControlFontSize((XRControl)c, step);
            }
        }

        /// <summary>
        /// Reads the height of the detail band in report units, which are tenths of a millimetre.
        /// </summary>
        public float GetDetailHeight()
        {
            return this.underlyingReport.Bands[BandKind.Detail].HeightF;
        }

        /// <summary>
        /// Sets the height of the detail band in tenths of a millimetre.
        /// </summary>
        public void SetDetailHeight(float height)
        {
            this.underlyingReport.Bands[BandKind.Detail].HeightF = height;
        }

        /// <summary>
        /// Collects the table cells whose names start with HKS_, from tables placed directly in the
        /// detail band.
        /// </summary>
        public IList<XRControl> GetOriginControls()
        {
            var originElements = new List<XRControl>();
            foreach (XRControl control in this.underlyingReport.Bands[BandKind.Detail].Controls)
            {
                // Only top-level XRTable controls are searched; tables nested in panels are not.
                if (control is XRTable)
                {
                    foreach (XRTableRow row in ((XRTable)control).Rows)
                    {
                        foreach (XRTableCell cell in row.Cells)
                        {
                            // Matching cells are gathered from the row's Cells collection here,
                            // and from the row's Controls collection below.
                            if (((XRControl)cell).Name.StartsWith("HKS_"))
                            {
                                originElements.Add((XRControl)cell);
                            }
                        }

                        var otherOriginCells = row.Controls.Cast<XRControl>().Where(c => c is XRTableCell && c.Name.StartsWith("HKS_")).ToList();
                        if (otherOriginCells.Count > 0)
                        {
                            originElements.AddRange(otherOriginCells);
                        }
                    }
                }
            }

            return originElements;
        }

        public void SaveRtf(string path)
        {
            this.underlyingReport.ExportToRtf(path);
        }

        /// <summary>
        /// Exports the report as a single RTF document to a temporary file, reads it back as text,
        /// then deletes the file.
        /// </summary>
        public string SaveRtfText()
        {
            // A fresh GUID makes the temporary file name unique for each call.
            var path = Path.Combine(Folder.Temp, Guid.NewGuid() + ".rtf");
            var rtfExportOptions = new RtfExportOptions {ExportMode = RtfExportMode.SingleFile};
            this.underlyingReport.ExportToRtf(path, rtfExportOptions);
            var ret = File.ReadAllText(path);
            // If deletion fails with an I/O or access error, the error is logged and the RTF text
            // is still returned.
            try
            {
                File.Delete(path);
            }
            catch (IOException ex)
            {
                Event.LogException(ex, true);
            }
            catch (UnauthorizedAccessException ex)
            {
                Event.LogException(ex, true);
            }

            return ret;
        }

        /// <summary>
        /// Returns only the panels placed directly in the detail band; panels nested inside other
        /// controls are not included.
        /// </summary>
        public XRControl[] GetPanels()
        {
            var controls = new List<XRControl>();
            foreach (var control in this.underlyingReport.Bands[BandKind.Detail].Controls)
            {
                if (control is XRPanel)
                {
                    controls.Add((XRControl)control);
                }
            }

            return controls.ToArray();
        }

        /// <summary>
        /// Removes the given control from the detail band's direct children.
        /// </summary>
        public void RemoveControl(XRControl panel)
        {
            this.underlyingReport.Bands[BandKind.Detail].Controls.Remove(panel);
        }
    }
}
