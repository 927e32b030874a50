/*
 * Checks the reporting layer against real report layouts. Each test loads .repx templates, either
 * the ones shipped under MainData.Location or ones it writes itself, and hands them to an
 * XpressReport or a FileTemplate with a data source. It then builds the report and reads back
 * either the bands and controls of the underlying XtraReport or the texts of the rendered bricks.
 * Texts and Flatten turn the rendered pages into a flat list of strings for the assertions to
 * search. The class is in the "Database" collection, which the report-card test needs for saving
 * its subjects.
 */
using System;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Reporting;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    [Collection("Database")]
    public class ReportTests
    {
        /// <summary>
        /// Builds the path of a shipped layout: ("Reports", "Standard Zeugnis") gives
        /// Templates\Reports\Standard Zeugnis.repx under MainData.Location.
        /// </summary>
        private static string Shipped(string folder, string name)
        {
            return Path.Combine(MainData.Location, "Templates", folder, name + ".repx");
        }

        // A data row with the fields of a student that the shipped templates show.
        private static object CreateStudentRow()
        {
            return new { StudentName = "Sommer, Lena", ClassName = "4a", SchoolYear = "2026/2027", TermText = "1. Halbjahr", ClassTeacher = "Herr Kurz" };
        }

        /// <summary>
        /// Collects the text of every visual brick that sits inside a CompositeBrick lying directly
        /// on a page, and goes into panels through Flatten. A brick placed on a page outside a
        /// CompositeBrick is not reached. The order follows the pages, then the bricks within each
        /// page.
        /// </summary>
        private static string[] Texts(XtraReport report)
        {
            return report.Pages.SelectMany(p => p.InnerBricks).OfType<CompositeBrick>().SelectMany(c => c.InnerBricks)
                .SelectMany(Flatten).Select(b => b.Text).ToArray();
        }

        /// <summary>
        /// Yields the brick itself when it is visual and, when it is a panel, every brick nested in
        /// it at any depth, so labels grouped in panels are still found.
        /// </summary>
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
            // Fills all four template slots; the single anonymous row supplies the fields the
            // shipped layouts bind to.
            var report = new XpressReport
            {
                HeaderFirstPageTemplate = new FileTemplate(Shipped("ReportHeaders", "Standard Kopfbereich")),
                GradesBlockTemplate = new FileTemplate(Shipped("ReportGradesBlocks", "Standard Notenblock")),
                DetailTemplate = new FileTemplate(Shipped("Reports", "Standard Zeugnis")),
                FooterLastPageTemplate = new FileTemplate(Shipped("ReportFooters", "Standard Fußbereich")),
                DataSource = new[] { CreateStudentRow() }
            };

            // Create merges the templates into underlyingReport, so its bands can be checked
            // before any page is rendered.
            report.Create();

            var bands = report.underlyingReport.Bands;
            Assert.Contains(bands[BandKind.ReportHeader].Controls.Cast<XRControl>(), c => c.Name == "Titel");
            Assert.Contains(bands[BandKind.Detail].Controls.Cast<XRControl>(), c => c.Name == "TTGx01_Bemerkungen");
            Assert.Contains(bands[BandKind.ReportFooter].Controls.Cast<XRControl>(), c => c.Name == "Schulleitung");
            // The grades-block template yields two group headers, in this order, and the grades
            // control sits in the first.
            Assert.Equal(new[] { "Notenblockbereich", "Sonstiges" }, bands.OfType<GroupHeaderBand>().Select(b => b.Name));
            var gradesBlock = bands.OfType<GroupHeaderBand>().First();
            Assert.Contains(gradesBlock.Controls.Cast<XRControl>(), c => c.Name == "Notenblock");
            // Only the two TTGx controls of the detail layout count as movable; Titel,
            // Schulleitung and Notenblock do not.
            Assert.Equal(new[] { "TTGx01_Bemerkungen", "TTGx02_Text" }, report.GetMovableControls().Select(c => c.Name));

            // GetPages renders the merged report so its bricks hold the row's values. The
            // assertions look for StudentName and ClassName filled in and no [StudentName]
            // placeholder left.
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

            // A second Create leaves two group headers rather than adding the grades block's bands
            // again, which would give four.
            Assert.Equal(2, report.underlyingReport.Bands.OfType<GroupHeaderBand>().Count());
        }

        [Fact]
        public void ListTemplateGivesOneRowPerStudent()
        {
            var template = new FileTemplate(Shipped("Lists", "Beratungstermine"));
            template.Load();
            template.DataSource = new[] { CreateStudentRow(), CreateStudentRow() };

            var pages = template.GetPages();

            // Both rows hold the same name, so the number of exactly matching texts is the number
            // of rendered rows: two rows, on one page.
            var rows = Texts(template.UnderlyingReport).Where(t => t == "Sommer, Lena").ToList();
            Assert.Single(pages);
            Assert.Equal(2, rows.Count);
        }

        // A template as the template manager's "Neu" saves it: one text per cell of the creation view model.
        private static string SaveTemplate(string path, System.Collections.Generic.IEnumerable<object> cells)
        {
            var band = new DetailBand();
            // Stacks one label per cell 25 units apart and sizes the band to fit, because TopF is
            // taken from the count before the add. Three cells give tops 0, 25 and 50 and a height
            // of 75.
            foreach (var cell in cells)
                band.Controls.Add(new XRLabel { Text = cell.ToString(), TopF = band.Controls.Count * 25f });
            band.HeightF = band.Controls.Count * 25f;
            var report = new XtraReport();
            report.Bands.Add(band);
            report.SaveLayout(path);
            return path;
        }

        // StudentDataCollection's display names over rows that hold the fields StudentData fills, on the class's model
        // (StudentData and a student's own fields need WPF and System.Drawing's Bitmap, which do not run here).
        private sealed class StudentRows : DynamicModelCollection<DynamicModel>
        {
            public StudentRows(DynamicModel row) : base(new[] { row }) { }

            protected override string GetPropertyNameAlias(string propertyName)
            {
                // Builds an empty StudentDataCollection on each call only to borrow its
                // translation of field names into display names.
                return new StudentDataCollection(new StudentData[0]).GetTranslatedFieldName(propertyName);
            }
        }

        [Fact]
        public void ReportCardsFromNewTemplatesCarryEachStudentsOwnGradesAndJudgement()
        {
            var schoolClass = SchoolClass.CreateNew(true);
            schoolClass.ClassName = "4b";
            schoolClass.ClassYear = 4;
            var subjects = new[] { "Deutsch", "Mathematik", "Bemerkungen" }.Select((title, i) =>
            {
                var subject = Subject.CreateNew(true);
                subject.Title = title;
                // Deutsch and Mathematik (index below 2) are graded subjects; Bemerkungen is not,
                // and takes the sentence from each student's value list.
                subject.IsGrade = i < 2;
                subject.IsVisible4 = true;
                subject.Save();
                return subject;
            }).ToArray();
            // One value list per student, in subject order. Every value differs, so a value of
            // another student in a report's texts would show rows leaking between reports.
            var values = new[] { new[] { "1", "2", "liest gern." }, new[] { "3", "4", "rechnet sicher." }, new[] { "5", "6", "malt bunt." } };
            var gradesBlock = SaveTemplate(Path.Combine(Folder.DynamicReportGradesBlockTemplates, "Notenblock 4b.repx"), new GradesBlockCreationViewModel().Cells);
            // The detail layout gets one extra line with two placeholders; the assertion below
            // expects the Absence value 3 at its end.
            var mainPart = SaveTemplate(Path.Combine(Folder.DynamicReportTemplates, "Zeugnis 4b.repx"),
                new DetailCreationViewModel().Cells.Append<object>("Versäumte Unterrichtstage im [Halbjahr Text]: [Versäumniszeit!F0]"));

            var merged = new XtraReport();
            var texts = values.Select(value =>
            {
                // Each student gets a fresh row on the class's model, keyed by subject Name, with
                // Absence fixed at "3".
                var row = new DynamicModel(schoolClass) { ["Absence"] = "3" };
                for (var i = 0; i < subjects.Length; i++)
                    row[subjects[i].Name] = value[i];
                // A separate XpressReport per student, whose pages are appended to one XtraReport;
                // three students give the three pages checked below.
                var report = new XpressReport { GradesBlockTemplate = new FileTemplate(gradesBlock), DetailTemplate = new FileTemplate(mainPart), DataSource = new StudentRows(row) };
                report.Create();
                merged.Pages.AddRange(report.GetPages());
                return Texts(report.underlyingReport);
            }).ToArray();

            Assert.Equal(3, merged.Pages.Count);
            for (var i = 0; i < values.Length; i++)
            {
                Assert.All(values[i], value => Assert.Contains(value, texts[i]));
                // Intersect compares whole texts, so no text of this report may equal any value of
                // the other two students.
                Assert.Empty(texts[i].Intersect(values.Where((v, j) => j != i).SelectMany(v => v)));
                Assert.Contains(texts[i], t => t.StartsWith("Versäumte Unterrichtstage im ") && t.EndsWith("Halbjahr: 3"));
            }
        }

        [Fact]
        public void ShippedCheckedReportKeepsItsCheckMarkCountsAndTheChosenVariantWhenSaved()
        {
            var path = Path.Combine(Folder.DynamicCheckedReportTemplates, "Standard Ankreuzzeugnis.repx");
            // Overwrites any earlier copy in the dynamic checked-report folder, so the test always
            // starts from the shipped layout.
            File.Copy(Shipped("CheckedReports", "Standard Ankreuzzeugnis"), path, true);

            CheckedReportMode.SetVariant(path, CheckedReportMode.SentenceVariant);

            Assert.Equal(CheckedReportMode.SentenceVariant, CheckedReportMode.GetVariant(path));
            // Setting the variant leaves the layout's Tag="4" entries in the saved file.
            Assert.Contains("Tag=\"4\"", File.ReadAllText(path));
        }

        [Fact]
        public void ArchiveDocumentIsFiledUnderSchoolYearTermAndClass()
        {
            // The slash in the school year becomes a hyphen and the one in the class name is
            // dropped. Term 1 gives "1. Halbjahr", and with the last argument true the file name
            // ends in " - Korrektur".
            var path = Engine.IO.Preview.GetTargetPath(ExportFormat.Pdf, "2026/2027", 1, "4a/b", "Sommer", "Lena", "Zeugnis", true);

            Assert.Equal(Path.Combine(Engine.IO.Folder.Archive, "2026-2027 1. Halbjahr\\Zeugnis Klasse 4ab\\Sommer, Lena - Korrektur.pdf"), path);
        }
    }
}
