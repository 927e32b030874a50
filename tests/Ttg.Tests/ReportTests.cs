using System;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Reporting;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    public class ReportTests
    {
        private static string Shipped(string folder, string name)
        {
            return Path.Combine(MainData.Location, "Templates", folder, name + ".repx");
        }

        // A data row with the fields of a student that the shipped templates show.
        private static object CreateStudentRow()
        {
            return new { StudentName = "Sommer, Lena", ClassName = "4a", SchoolYear = "2026/2027", TermText = "1. Halbjahr", ClassTeacher = "Herr Kurz" };
        }

        private static string[] Texts(XtraReport report)
        {
            return report.Pages.SelectMany(p => p.InnerBricks).OfType<CompositeBrick>().SelectMany(c => c.InnerBricks)
                .SelectMany(Flatten).Select(b => b.Text).ToArray();
        }

        private static System.Collections.Generic.IEnumerable<VisualBrick> Flatten(BrickBase brick)
        {
            var visual = brick as VisualBrick;
            if (visual != null)
                yield return visual;
            var panel = brick as PanelBrick;
            if (panel != null)
                foreach (var inner in panel.InnerBricks.SelectMany(Flatten))
                    yield return inner;
        }

        [Fact]
        public void MergedReportPutsEachShippedTemplateIntoItsBandAndFillsTheStudentsFields()
        {
            var report = new XpressReport
            {
                HeaderFirstPageTemplate = new FileTemplate(Shipped("ReportHeaders", "Standard Kopfbereich")),
                GradesBlockTemplate = new FileTemplate(Shipped("ReportGradesBlocks", "Standard Notenblock")),
                DetailTemplate = new FileTemplate(Shipped("Reports", "Standard Zeugnis")),
                FooterLastPageTemplate = new FileTemplate(Shipped("ReportFooters", "Standard Fußbereich")),
                DataSource = new[] { CreateStudentRow() }
            };

            report.Create();

            var bands = report.underlyingReport.Bands;
            Assert.Contains(bands[BandKind.ReportHeader].Controls.Cast<XRControl>(), c => c.Name == "Titel");
            Assert.Contains(bands[BandKind.Detail].Controls.Cast<XRControl>(), c => c.Name == "TTGx01_Bemerkungen");
            Assert.Contains(bands[BandKind.ReportFooter].Controls.Cast<XRControl>(), c => c.Name == "Schulleitung");
            Assert.Equal(new[] { "Notenblockbereich", "Sonstiges" }, bands.OfType<GroupHeaderBand>().Select(b => b.Name));
            var gradesBlock = bands.OfType<GroupHeaderBand>().First();
            Assert.Contains(gradesBlock.Controls.Cast<XRControl>(), c => c.Name == "Notenblock");
            Assert.Equal(new[] { "TTGx01_Bemerkungen", "TTGx02_Text" }, report.GetMovableControls().Select(c => c.Name));

            report.GetPages();
            var texts = Texts(report.underlyingReport);
            Assert.Contains("für Sommer, Lena", texts);
            Assert.Contains(texts, t => t.StartsWith("Klasse 4a – Schuljahr "));
            Assert.DoesNotContain(texts, t => t.Contains("[StudentName]"));
        }

        [Fact]
        public void MergedReportReusesItsGroupBandsWhenCreatedAgain()
        {
            var report = new XpressReport
            {
                DetailTemplate = new FileTemplate(Shipped("Reports", "Standard Zeugnis")),
                GradesBlockTemplate = new FileTemplate(Shipped("ReportGradesBlocks", "Standard Notenblock"))
            };

            report.Create();
            report.Create();

            Assert.Equal(2, report.underlyingReport.Bands.OfType<GroupHeaderBand>().Count());
        }

        [Fact]
        public void ListTemplateGivesOneRowPerStudent()
        {
            var template = new FileTemplate(Shipped("Lists", "Beratungstermine"));
            template.Load();
            template.DataSource = new[] { CreateStudentRow(), CreateStudentRow() };

            var pages = template.GetPages();

            var rows = Texts(template.UnderlyingReport).Where(t => t == "Sommer, Lena").ToList();
            Assert.Single(pages);
            Assert.Equal(2, rows.Count);
        }

        [Fact]
        public void ArchiveDocumentIsFiledUnderSchoolYearTermAndClass()
        {
            var path = Engine.IO.Preview.GetTargetPath(ExportFormat.Pdf, "2026/2027", 1, "4a/b", "Sommer", "Lena", "Zeugnis", true);

            Assert.Equal(Path.Combine(Engine.IO.Folder.Archive, "2026-2027 1. Halbjahr\\Zeugnis Klasse 4ab\\Sommer, Lena - Korrektur.pdf"), path);
        }
    }
}
