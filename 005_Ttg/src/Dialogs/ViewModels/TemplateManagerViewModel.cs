/*
 * Manages report, list and documentation templates, grouped into categories that each pair a title
 * with a folder, a file extension and a factory method for new templates. The commands act on the
 * selected category and template: they create, edit, rename, delete, copy, restore and re-font
 * template files. Creating a template first asks for a unique, valid file name through
 * GetTemplatePath, then writes a starter file: a DevExpress report layout, a cross template or an
 * RTF document. Each factory returns null when the user cancels. Load and Save keep only the title
 * of the last selected category in AppConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraRichEdit;
using DevExpress.Xpf.Grid;
using DevExpress.XtraRichEdit.API.Native;
using Jalbebex.Ttg.Crosswise;
using Jalbebex.Ttg.Crosswise.Models;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.IO;
using Jalbebex.Ttg.Reporting;
using Jalbebex.Ttg.Text.Resources;
using System.Drawing.Printing;
using DevExpress.XtraReports.Native;
using File = System.IO.File;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Implements IPersistent only to remember the selected category between sessions; all template
    /// data lives in the files the categories point to.
    /// </summary>
    public sealed class TemplateManagerViewModel : ViewModelBase, IPersistent
    {
        /// <summary>
        /// Backing field for CurrentCategory; while it is null, every command except copy reports
        /// that it cannot run.
        /// </summary>
        private TemplateCategory currentCategory;
        /// <summary>
        /// Backing field for CurrentTemplate; it is cleared only by the bound view or replaced by
        /// CreateNewTemplate and CopyTemplate.
        /// </summary>
        private TemplateInfo currentTemplate;

        /// <summary>
        /// Builds the category list in a fixed order. Each entry names the factory its category
        /// calls to create a new template, so the factory decides what a blank template of that
        /// kind contains.
        /// </summary>
        public TemplateManagerViewModel()
        {
            // The two "Ankreuzzeugnisse" entries share one folder and differ only in extension:
            // .repx report layouts against .crep cross templates written by CrossService.
            Categories = new List<TemplateCategory>
            {
                new TemplateCategory("Zeugnis Kopfbereiche", Folder.DynamicReportHeaderTemplates, ".repx",
                    CreateEmptyReportTemplate),
                new TemplateCategory("Zeugnis Notenblöcke", Folder.DynamicReportGradesBlockTemplates, ".repx",
                    CreateGradesBlockReportTemplate),
                new TemplateCategory("Zeugnis Hauptbereiche", Folder.DynamicReportTemplates, ".repx",
                    CreateDetailReportTemplate),
                new TemplateCategory("Zeugnis Fußbereiche", Folder.DynamicReportFooterTemplates,
                    ".repx",
                    CreateEmptyReportTemplate),
                new TemplateCategory("Ankreuzzeugnisse", Folder.DynamicCheckedReportTemplates,
                    ".repx", CreateEmptyCheckedReportTemplate),
                new TemplateCategory("Ankreuzzeugnisse (Editor)", Folder.DynamicCheckedReportTemplates,
                    ".crep", CreateEmptyNewCheckedReportTemplate),
            };

            // The "Laufbahn" category exists only when this school flag is set, so a saved
            // category title may name a category that is absent on another setup.
            if (Schools.IsPrimarySchoolLowerSaxony)
            {
                Categories.Add(new TemplateCategory("Laufbahn", Folder.DynamicReferenceTemplates, ".repx",
                    CreateEmptyReportTemplate));
            }

            Categories.Add(new TemplateCategory("Dokumentation", Folder.DynamicDocumentationTemplates, ".rtf",
                CreateEmptyDocumentationTemplate));
            Categories.Add(new TemplateCategory("Listen", Folder.DynamicListTemplates,
                 ".repx",
                CreateEmptyReportTemplate));
            Categories.Add(new TemplateCategory("Berichte", Folder.DynamicLabelTemplates,
                ".repx",
             CreateEmptyReportTemplate));

        }

        /// <summary>
        /// Filled once in the constructor; Load looks entries up here by Title.
        /// </summary>
        public IList<TemplateCategory> Categories { get; private set; }

        public TemplateCategory CurrentCategory
        {
            get { return currentCategory; }
            set
            {
                // Reference comparison, so assigning the instance already selected raises no
                // PropertyChanged.
                if (!ReferenceEquals(currentCategory, value))
                {
                    currentCategory = value;
                    RaisePropertyChanged(nameof(CurrentCategory));
                }
            }
        }

        public TemplateInfo CurrentTemplate
        {
            get { return currentTemplate; }
            set
            {
                if (!ReferenceEquals(currentTemplate, value))
                {
                    currentTemplate = value;
                    RaisePropertyChanged(nameof(CurrentTemplate));
                }
            }
        }

        /// <summary>
        /// Each command is created on first access and then cached, so bindings and the
        /// CreateNewTemplate callback all use the same instance and the same can-execute predicate.
        /// </summary>
        private ICommand createNewTemplateCommand;
        public ICommand CreateNewTemplateCommand
        {
            get { return createNewTemplateCommand ?? (createNewTemplateCommand = new RelayCommand(CreateNewTemplate, CanCreateNewTemplate)); }
        }

        private ICommand editTemplateCommand;
        public ICommand EditTemplateCommand
        {
            get { return editTemplateCommand ?? (editTemplateCommand = new RelayCommand(EditTemplate, CanEditTemplate)); }
        }

        private ICommand renameTemplateCommand;
        public ICommand RenameTemplateCommand
        {
            get { return renameTemplateCommand ?? (renameTemplateCommand = new RelayCommand(RenameTemplate, CanRenameTemplate)); }
        }

        private ICommand deleteTemplateCommand;
        public ICommand DeleteTemplateCommand
        {
            get { return deleteTemplateCommand ?? (deleteTemplateCommand = new RelayCommand(DeleteTemplate, CanDeleteTemplate)); }
        }

        private ICommand changeFontCommand;
        public ICommand ChangeFontCommand
        {
            get { return changeFontCommand ?? (changeFontCommand = new RelayCommand(ChangeFont, CanChangeFont)); }
        }

        private ICommand restoreTemplatesCommand;
        public ICommand RestoreTemplatesCommand
        {
            get { return restoreTemplatesCommand ?? (restoreTemplatesCommand = new RelayCommand(RestoreTemplates, CanRestoreTemplates)); }
        }

        private ICommand copyTemplateCommand;
        public ICommand CopyTemplateCommand
        {
            get
            {
                return copyTemplateCommand ?? (copyTemplateCommand = new RelayCommand(CopyTemplate, CanCopyTemplate));
            }
        }

        /// <summary>
        /// The category runs its factory and hands the result to the callback. The callback selects
        /// the new template and opens it in the editor at once.
        /// </summary>
        public void CreateNewTemplate(object parameter)
        {
            Action<TemplateInfo> callback = template =>
            {
                CurrentTemplate = template;

                // The factory may return null on cancel; CanEditTemplate then fails on the null
                // template and the editor is not opened.
                if (CanEditTemplate(parameter))
                {
                    EditTemplateCommand.Execute(parameter);
                }
            };

            CurrentCategory.CreateNewTemplate(callback);
        }

        public bool CanCreateNewTemplate(object parameter)
        {
            return CurrentCategory != null;
        }

        /// <summary>
        /// Delegates entirely to the category, which knows how its file type is edited.
        /// </summary>
        public void EditTemplate(object parameter)
        {
            CurrentCategory.EditTemplate(CurrentTemplate);
        }

        public bool CanEditTemplate(object parameter)
        {
            return CurrentCategory != null && CurrentTemplate != null;
        }

        /// <summary>
        /// Asks for a new name in a loop until it is valid and unused, then lets the category
        /// rename the file. The old name is the input box's starting text.
        /// </summary>
        public void RenameTemplate(object parameter)
        {
            string name = CurrentTemplate.Name;
            string directory = Path.GetDirectoryName(CurrentTemplate.Path);
            string extension = Path.GetExtension(CurrentTemplate.Path);

            // GetDirectoryName returns null for a root path, and Path.Combine below needs a real
            // directory.
            Release.Require(directory != null);

            while (true)
            {
                // Cancelling leaves the file untouched; name is passed by reference, so a rejected
                // entry is shown again on the next pass.
                if (Dialog.InputBox("Vorlage umbenennen", "Neue Bezeichnung", ref name) != DialogResult.Positive)
                {
                    return;
                }

                name = name.Trim();

                // The old extension is reused, so a rename never changes the file type. For
                // example, "Liste" in the folder of "Alt.repx" gives "Liste.repx" beside it.
                string path = Path.Combine(directory, name + extension);

                // Rejected names loop back to the input box rather than aborting the rename.
                if (!FileSystem.IsValidPath(path))
                {
                    Dialog.ShowInfo("Die Bezeichnung enthält unzulässige Zeichen",
                        "Bitte wählen Sie ausschließlich Zeichen, die in Windows-Dateinamen zulässig sind.");
                }
                else if (DiskProxy.FileExists(path))
                {
                    Dialog.ShowInfo("Eine Vorlage mit dieser Bezeichnung existiert bereits",
                        "Bitte wählen Sie eine andere Bezeichnung aus.");
                }
                else break;
            }

            // Reached only through the break above, that is, with a valid path that does not exist
            // yet.
            CurrentCategory.RenameTemplate(CurrentTemplate, name);
        }

        public bool CanRenameTemplate(object parameter)
        {
            return CurrentCategory != null && CurrentTemplate != null;
        }

        public void DeleteTemplate(object parameter)
        {
            CurrentCategory.DeleteTemplate(CurrentTemplate);
        }

        public bool CanDeleteTemplate(object parameter)
        {
            return CurrentCategory != null && CurrentTemplate != null;
        }

        /// <summary>
        /// Restores the last category by title; if the title is missing or no category matches,
        /// FirstOrDefault leaves CurrentCategory null.
        /// </summary>
        public bool Load()
        {
            var lastCategoryTitle = (string)AppConfig.GetValue("TemplateManagerViewModel.LastCategoryTitle");

            if (lastCategoryTitle != null)
            {
                CurrentCategory = Categories.FirstOrDefault(c => c.Title == lastCategoryTitle);
            }

            return true;
        }

        /// <summary>
        /// Nothing is written while no category is selected, so the previously stored title
        /// survives.
        /// </summary>
        public bool Save()
        {
            if (CurrentCategory != null)
            {
                AppConfig.SetValue("TemplateManagerViewModel.LastCategoryTitle", CurrentCategory.Title);
            }

            return true;
        }

        /// <summary>
        /// Returns a full path in the given directory for a new template, or null when the user
        /// cancels or enters a blank name. Invalid or already used names show a hint and ask again.
        /// </summary>
        private string GetTemplatePath(string directory, string extension)
        {
            while (true)
            {
                // Unlike RenameTemplate, each pass starts from an empty name.
                var name = string.Empty;

                if (Dialog.InputBox("Bezeichnung der neuen Vorlage", "Bezeichnung", ref name) != DialogResult.Positive)
                {
                    return null;
                }

                name = name.Trim();

                if (string.IsNullOrWhiteSpace(name))
                {
                    return null;
                }

                // For example, directory D, name "Kopf" and extension ".repx" give D\Kopf.repx.
                string path = Path.Combine(directory, name + extension);

                if (!FileSystem.IsValidPath(path))
                {
                    Dialog.ShowInfo("Die Bezeichnung enthält unzulässige Zeichen",
                        "Bitte wählen Sie ausschließlich Zeichen, die in Windows-Dateinamen zulässig sind.");
                }
                else if (DiskProxy.FileExists(path))
                {
                    Dialog.ShowInfo("Eine Vorlage mit dieser Bezeichnung existiert bereits",
                        "Bitte wählen Sie eine andere Bezeichnung aus.");
                }
                else return path;
            }
        }

        /// <summary>
        /// Shared factory for categories whose new template is just an empty file. The FileTemplate
        /// is saved at the chosen path before the TemplateInfo for that path is returned.
        /// </summary>
        private TemplateInfo CreateEmptyReportTemplate(TemplateCategory templateCategory)
        {
            var path = GetTemplatePath(templateCategory.Directory, templateCategory.Extension);

            if (path == null)
            {
                return null;
            }

            var template = new FileTemplate(path);
            template.Save();

            return new TemplateInfo(path);
        }

        /// <summary>
        /// Lets the user shape a grades block in GradesBlockCreationView, then writes an A4 report
        /// whose detail band holds a single table built from the model's cells. Returns null if no
        /// name is given or the dialog is dismissed; in that case no file is written.
        /// </summary>
        private TemplateInfo CreateGradesBlockReportTemplate(TemplateCategory templateCategory)
        {
            var path = GetTemplatePath(templateCategory.Directory, templateCategory.Extension);

            if (path == null)
            {
                return null;
            }

            var model = new GradesBlockCreationViewModel();
            var view = new GradesBlockCreationView();

            if (Dialog.Show(model, view, "Erstellen", "Nicht erstellen") == DialogResult.Positive)
            {
                using (var report = new XtraReport())
                {
                    report.PaperKind = PaperKind.A4;
                    // The margins are given in tenths of a millimetre and multiplied by 0.3937008
                    // to get hundredths of an inch, the unit the report uses until ReportUnit is
                    // changed below. For example, 200 gives 78.74, rounded to 79.
                    report.Margins = new Margins(Convert.ToInt32(200*0.3937008f),
                        Convert.ToInt32(100*0.3937008f), Convert.ToInt32(100*0.3937008f),
                        Convert.ToInt32(50*0.3937008f));

                    // Cells refer to these two styles by name through StyleName, so the names must
                    // match the strings assigned below.
                    var styleSubject = new XRControlStyle
                    {
                        Name = "NotenblockFach",
                        Borders = BorderSide.All,
                        BorderWidth = 2f
                    };

                    var styleGrade = new XRControlStyle
                    {
                        Name = "NotenblockNote",
                        BackColor = Color.FromArgb(224, 224, 224),
                        BorderColor = Color.White,
                        Borders = BorderSide.All,
                        BorderWidth = 2f
                    };

                    report.StyleSheet.Add(styleSubject);
                    report.StyleSheet.Add(styleGrade);

                    var detailBand = new DetailBand();

                    // The table spans the printable width between the margins, minus one unit.
                    var table = new XRTable
                    {
                        Width = report.PageWidth - report.Margins.Left - report.Margins.Right - 1,
                        BorderColor = Color.White,
                        Borders = BorderSide.None,
                        Name = "Notenblock",
                    };

                    table.BeginInit();

                    // Model cells are stored row by row in one flat list, so this index walks
                    // across rows. With RowCount 2 and RealColumnCount 3, row 0 reads cells 0 to 2
                    // and row 1 reads cells 3 to 5.
                    int index = 0;

                    for (int i = 0; i < model.RowCount; i++)
                    {
                        var row = new XRTableRow();
                        // Each row and cell gets a generated unique name, since report controls
                        // are saved and found by name.
                        row.Name = PersistentTemplate.CreateUniqueName(row.GetType());

                        for (int j = 0; j < model.RealColumnCount; j++)
                        {
                            var cell = new XRTableCell();
                            cell.Name = PersistentTemplate.CreateUniqueName(cell.GetType());

                            var modelCell = model.Cells[index];

                            cell.Text = modelCell.ToString();

                            row.Cells.Add(cell);

                            // The cell kind decides width, font and style. A cell that matches
                            // none of the three kinds keeps its default width.
                            if (modelCell is GradesBlockCreationViewModel.GradesBlockTitleCell)
                            {
                                // The three-column layout uses fixed widths. Any other column
                                // count converts millimetres to hundredths of an inch; for
                                // example, 51.148 mm becomes about 201.4.
                                cell.WidthF = model.ColumnCount == 3
                                    ? 127.09f
                                    : (GraphicsUnitConverter.Convert(51.148f, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f);
                                cell.Font = new Font("Calibri", 10f);
                                cell.TextAlignment = TextAlignment.MiddleLeft;
                                cell.Multiline = true;
                                cell.StyleName = "NotenblockFach";
                            }

                            if (modelCell is GradesBlockCreationViewModel.GradesBlockValueCell)
                            {
                                cell.WidthF = model.ColumnCount == 3
                                    ? 63.55f
                                    : (GraphicsUnitConverter.Convert(25.574f, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f);
                                cell.Font = new Font("Calibri", 10f, FontStyle.Bold);
                                cell.TextAlignment = TextAlignment.MiddleCenter;
                                cell.Multiline = true;
                                cell.WordWrap = false;

                                // Only value cells that carry text get the grey "NotenblockNote"
                                // background; blank ones stay unstyled.
                                if (!string.IsNullOrWhiteSpace(cell.Text))
                                {
                                    cell.StyleName = "NotenblockNote";
                                }
                            }

                            if (modelCell is GradesBlockCreationViewModel.GradesBlockEmptyCell)
                            {
                                cell.WidthF = model.ColumnCount == 3
                                    ? 63.55f
                                    : (GraphicsUnitConverter.Convert(25.574f, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f);
                            }

                            index++;
                        }

                        table.Rows.Add(row);
                    }

                    // Every row gets a fixed height of 5.907 mm, about 23.26 hundredths of an
                    // inch, so three rows give a table about 69.8 high.
                    table.HeightF = table.Rows.Count*GraphicsUnitConverter.Convert(5.907f, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f;

                    foreach (XRTableRow row in table.Rows)
                    {
                        row.HeightF = GraphicsUnitConverter.Convert(5.907f, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f;
                    }
                    table.AdjustSize();
                    table.EndInit();

                    // The band is 5 mm, about 19.69 units, taller than the table, which leaves a
                    // gap below the block.
                    detailBand.HeightF = table.HeightF + GraphicsUnitConverter.Convert(5, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f;

                    detailBand.Controls.Add(table);
                    report.Bands.Add(detailBand);
                    // All sizes above are in hundredths of an inch, the unit in force until this
                    // line; the switch is made just before the layout is saved.
                    report.ReportUnit = ReportUnit.TenthsOfAMillimeter;

                    report.SaveLayout(path);
                }

                return new TemplateInfo(path);
            }

            return null;
        }

        /// <summary>
        /// Lets the user list titles and values in DetailCreationView, then writes an A4 report. A
        /// group header holds an absence line, and the detail band holds one small table for each
        /// pair of model cells. Returns null on cancel.
        /// </summary>
        private TemplateInfo CreateDetailReportTemplate(TemplateCategory templateCategory)
        {
            var path = GetTemplatePath(templateCategory.Directory, templateCategory.Extension);

            if (path == null)
            {
                return null;
            }

            var model = new DetailCreationViewModel();
            var view = new DetailCreationView();

            if (Dialog.Show(model, view, "Erstellen", "Nicht erstellen") == DialogResult.Positive)
            {
                using (var report = new XtraReport())
                {
                    report.PaperKind = PaperKind.A4;
                    report.Margins = new Margins(Convert.ToInt32(200*0.3937008f),
                        Convert.ToInt32(100*0.3937008f), Convert.ToInt32(100*0.3937008f),
                        Convert.ToInt32(50*0.3937008f));

                    // Group header at level 1, printed once, starting one unit high and grown
                    // after the absence table is placed.
                    var groupHeaderBand = new GroupHeaderBand
                    {
                        Name = "Sonstiges",
                        RepeatEveryPage = false,
                        Level = 1,
                        HeightF = 1,
                    };

                    report.Bands.Add(groupHeaderBand);

                    // Printable width between the margins minus one, the same width the grades
                    // block table uses.
                    float width = report.PageWidth - (report.Margins.Left + report.Margins.Right) - 1;

                    var table = new XRTable
                    {
                        Name = "AbsenceReportTable",
                    };

                    var row = new XRTableRow
                    {
                        Name = "AbsenceRow",
                        Borders = BorderSide.Bottom
                    };

                    // The bracketed parts are report field expressions; the "!F0" suffix formats
                    // the number with no decimal places.
                    var cellLeft = new XRTableCell
                    {
                        Name = "AbsenceCellLeft",
                        Text = "Versäumte Unterrichtstage im [Halbjahr Text]: [Versäumniszeit!F0]",
                        Font = new Font("Calibri", 10f),
                        TextAlignment = TextAlignment.BottomLeft
                    };

                    var cellRight = new XRTableCell
                    {
                        Name = "AbsenceCellRight",
                        Text = "davon unentschuldigt: [Unentschuldigt!F0]",
                        Font = new Font("Calibri", 10f),
                        TextAlignment = TextAlignment.BottomRight
                    };

                    row.Cells.Add(cellLeft);
                    row.Cells.Add(cellRight);

                    table.Rows.Add(row);

                    // The table is added to its band first, and its size is then set inside
                    // BeginInit/EndInit so the layout is computed once; the single row takes the
                    // full table height.
                    groupHeaderBand.Controls.Add(table);
                    table.BeginInit();
                    table.HeightF = 20f;
                    row.HeightF = table.HeightF;
                    table.WidthF = width;
                    table.EndInit();

                    groupHeaderBand.HeightF += 6.6929135f;

                    var detailBand = new DetailBand();

                    List<XRTable> tables = new List<XRTable>();

                    // table2 holds the pair table being built, y is the top offset of the next
                    // table, and count numbers the tables.
                    XRTable table2 = null;
                    float y = 0;
                    int count = 0;

                    for (int i = 0; i < model.Cells.Count; i++)
                    {
                        // An even index starts a new table at the current offset, named "TTGx"
                        // plus a two-digit counter: TTGx01, TTGx02 and so on.
                        if (i%2 == 0)
                        {
                            table2 = new XRTable
                            {
                                TopF = y,
                                Width = report.PageWidth - report.Margins.Left - report.Margins.Right - 1,
                                Borders = BorderSide.None,
                                Name = "TTGx" + (++count).ToString().PadLeft(2, '0')
                            };

                            table2.BeginInit();
                        }

                        var cell = model.Cells[i];

                        // A title cell becomes a 5 mm row in bold Calibri 11 across the full table
                        // width; a value cell below becomes the same row in regular Calibri 10.
                        if (cell is DetailCreationViewModel.DetailTitleCell)
                        {
                            var row2 = new XRTableRow
                            {
                                Name = PersistentTemplate.CreateUniqueName(typeof(XRTableRow)),
                                Width = table2.Width,
                                HeightF = GraphicsUnitConverter.Convert(5, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f,
                            };

                            var cell2 = new XRTableCell
                            {
                                Name = PersistentTemplate.CreateUniqueName(typeof(XRTableCell)),
                                Width = table2.Width,
                                Text = cell.ToString(),
                                Font = new Font("Calibri", 11f, FontStyle.Bold),
                                Multiline = true
                            };

                            row2.Cells.Add(cell2);

                            table2.Rows.Add(row2);
                        }

                        if (cell is DetailCreationViewModel.DetailValueCell)
                        {
                            var row2 = new XRTableRow
                            {
                                Name = PersistentTemplate.CreateUniqueName(typeof(XRTableRow)),
                                Width = table2.Width,
                                HeightF = GraphicsUnitConverter.Convert(5, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f,
                            };

                            var cell2 = new XRTableCell
                            {
                                Name = PersistentTemplate.CreateUniqueName(typeof(XRTableCell)),
                                Width = table2.Width,
                                Text = cell.ToString(),
                                Font = new Font("Calibri", 10f),
                                Multiline = true
                            };

                            row2.Cells.Add(cell2);
                            table2.Rows.Add(row2);
                        }

                        // An odd index closes the pair: the table is sized to 5 mm per row,
                        // finished, placed in the band and its bottom moved down. With two rows it
                        // is about 39.37 high, and the next table starts about 11.81 (3 mm) lower.
                        if ((i > 0) && (i%2 != 0))
                        {
                            table2.HeightF = table2.Rows.Count*GraphicsUnitConverter.Convert(5, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f;
                            table2.AdjustSize();
                            table2.EndInit();

                            detailBand.Controls.Add(table2);

                            tables.Add(table2);

                            y += table2.HeightF + GraphicsUnitConverter.Convert(3, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f;
                        }
                    }

                    // The band height adds up each finished table plus its 3 mm gap, which matches
                    // the final y offset of the loop.
                    detailBand.HeightF = tables.Sum(
                        t => t.HeightF + GraphicsUnitConverter.Convert(3, GraphicsUnit.Millimeter, GraphicsUnit.Inch)*100f);

                    report.Bands.Add(detailBand);
                    report.ReportUnit = ReportUnit.TenthsOfAMillimeter;

                    report.SaveLayout(path);
                }

                return new TemplateInfo(path);
            }

            return null;
        }

        /// <summary>
        /// Writes a new checked report with an empty detail band, two group headers and a group
        /// footer. Only the "Sonstiges" header gets content, the absence table.
        /// </summary>
        private TemplateInfo CreateEmptyCheckedReportTemplate(TemplateCategory templateCategory)
        {
            var path = GetTemplatePath(templateCategory.Directory, templateCategory.Extension);

            if (path == null)
            {
                return null;
            }

            using (var report = new XtraReport())
            {
                // The "CheckedReport_" prefix plus a fresh 32-digit GUID is the report identity;
                // CopyTemplate detects this prefix and issues a new GUID for a copy.
                report.Name = "CheckedReport_" + Guid.NewGuid().ToString("N");
                report.DisplayName = "Ankreuzzeugnis";
                // The unit is set before any size, so the margins and heights below are in tenths
                // of a millimetre and need no conversion, unlike the other report factories.
                report.ReportUnit = ReportUnit.TenthsOfAMillimeter;
                report.PaperKind = PaperKind.A4;
                report.Margins = new Margins(200, 100, 100, 50);

                var bandDetail = new DetailBand { Name = "CheckedReportBand_Detail" };
                report.Bands.Add(bandDetail);

                // "Notenblockbereich" keeps the default group level and "Sonstiges" is placed at
                // level 1; both start only one unit high.
                var groupHeaderBand = new GroupHeaderBand
                {
                    Name = "Notenblockbereich",
                    RepeatEveryPage = false,
                    HeightF = 1
                };

                report.Bands.Add(groupHeaderBand);

                var groupHeaderBandSonstiges = new GroupHeaderBand
                {
                    Name = "Sonstiges",
                    RepeatEveryPage = false,
                    Level = 1,
                    HeightF = 1,
                };

                report.Bands.Add(groupHeaderBandSonstiges);

                var groupFooterBand = new GroupFooterBand
                {
                    Name = "CheckedReportBand_GroupFooter",
                    RepeatEveryPage = false,
                    PrintAtBottom = false
                };

                report.Bands.Add(groupFooterBand);

                float width = report.PageWidth - (report.Margins.Left + report.Margins.Right) - 1;

                var table = new XRTable
                {
                    Name = "AbsenceReportTable",
                };

                var row = new XRTableRow
                {
                    Name = "AbsenceRow",
                    Borders = BorderSide.Bottom
                };

                var cellLeft = new XRTableCell
                {
                    Name = "AbsenceCellLeft",
                    Text = "Versäumte Unterrichtstage im [Halbjahr Text]: [Versäumniszeit!F0]",
                    Font = new Font("Calibri", 10f),
                    TextAlignment = TextAlignment.BottomLeft
                };

                var cellRight = new XRTableCell
                {
                    Name = "AbsenceCellRight",
                    Text = "davon unentschuldigt: [Unentschuldigt!F0]",
                    Font = new Font("Calibri", 10f),
                    TextAlignment = TextAlignment.BottomRight
                };

                row.Cells.Add(cellLeft);
                row.Cells.Add(cellRight);

                table.Rows.Add(row);

                // Same absence line as in the detail template, sized here in tenths of a
                // millimetre.
                groupHeaderBandSonstiges.Controls.Add(table);
                table.BeginInit();
                table.HeightF = 50.8f;
                row.HeightF = table.HeightF;
                table.WidthF = width;
                table.EndInit();

                groupHeaderBandSonstiges.HeightF += 17f;

                report.SaveLayout(path);
            }

            return new TemplateInfo(path);
        }

        /// <summary>
        /// Writes a .crep cross template via CrossService instead of a report layout, with a new Id
        /// and fixed margin values.
        /// </summary>
        private TemplateInfo CreateEmptyNewCheckedReportTemplate(TemplateCategory templateCategory)
        {
            var path = GetTemplatePath(templateCategory.Directory, templateCategory.Extension);

            if (path == null)
            {
                return null;
            }

            var service = new CrossService();

            var template = new CrossTemplate
            {
                Id = Guid.NewGuid(),
                LeftMargin = 200,
                TopMargin = 100,
                RightMargin = 100,
                BottomMargin = 100
            };

            service.SaveTemplate(template, path);

            return new TemplateInfo(path);
        }

        /// <summary>
        /// Writes an empty A4 portrait RTF document with Calibri 11 as the font of its whole range.
        /// </summary>
        private TemplateInfo CreateEmptyDocumentationTemplate(TemplateCategory templateCategory)
        {
            var path = GetTemplatePath(templateCategory.Directory, templateCategory.Extension);

            if (path == null)
            {
                return null;
            }

            using (var server = new RichEditDocumentServer())
            {
                // The document unit is set to millimetres first, so the margins below mean 20, 10,
                // 10 and 15 mm.
                server.Unit = DevExpress.Office.DocumentUnit.Millimeter;
                server.CreateNewDocument(false);

                server.Document.Sections[0].Page.Landscape = false;
                server.Document.Sections[0].Page.PaperKind = PaperKind.A4;

                server.Document.Sections[0].Margins.Left = 20;
                server.Document.Sections[0].Margins.Top = 10;
                server.Document.Sections[0].Margins.Right = 10;
                server.Document.Sections[0].Margins.Bottom = 15;

                // Applying the character format to the whole range of the still empty document
                // sets the font that typed text starts with.
                server.Document.SelectAll();
                var characterProperties = server.Document.BeginUpdateCharacters(server.Document.Range);
                characterProperties.FontName = "Calibri";
                characterProperties.FontSize = 11;
                server.Document.EndUpdateCharacters(characterProperties);

                server.SaveDocument(path, DevExpress.XtraRichEdit.DocumentFormat.Rtf);
            }

            return new TemplateInfo(path);
        }

        /// <summary>
        /// Appends two rows for a subject to the table: a bold title row and a text row holding the
        /// subject as a bracketed field. Each call adds two rows, so on an empty table the first
        /// call uses number 1 and the second uses number 3. Title rows after the first are 30 high
        /// instead of 20.
        /// </summary>
        private void AddSubject(XRTable table, string subjectTitle)
        {
            var rowNumber = table.Rows.Count + 1;

            var row = new XRTableRow
            {
                Name = "SubjectTitleRow" + rowNumber,
                Height = 20 + (rowNumber > 1 ? 10 : 0)
            };

            var cell = new XRTableCell
            {
                Name = "SubjectTitleCell" + rowNumber,
                Text = subjectTitle + ":",
                TextAlignment = TextAlignment.BottomLeft,
                Font = new Font("Calibri", 10f, FontStyle.Bold)
            };

            row.Cells.Add(cell);

            var row2 = new XRTableRow
            {
                Name = "SubjectTextRow" + rowNumber,
                Height = 20
            };

            var cell2 = new XRTableCell
            {
                Name = "SubjectTextCell" + rowNumber,
                Text = $"[{subjectTitle}]",
                Font = new Font("Calibri", 10f)
            };

            row2.Cells.Add(cell2);

            table.Rows.Add(row);
            table.Rows.Add(row2);
        }

        /// <summary>
        /// Opens a dialog that lists the current category's templates and a font choice, then
        /// rewrites each selected template file with the chosen font.
        /// </summary>
        private void ChangeFont(object parameter)
        {
            var viewModel = new ChangeFontViewModel(CurrentCategory.Templates, CurrentTemplate);
            var view = new ChangeFontView();

            viewModel.Load();

            // The dialog state is saved whatever the result; files change only when the dialog is
            // confirmed.
            Action<bool?> callback = result =>
            {
                viewModel.Save();

                if (result ?? false)
                {
                    var templates = viewModel.Templates.Where(t => t.IsSelected).Select(t => t.Object).ToList();

                    using (var waitDialog = new WaitDialog("Schriftart wird geändert", templates.Count == 1))
                    {
                        waitDialog.MaxValue = templates.Count;

                        foreach (var template in templates)
                        {
                            // Only .repx and .rtf files are rewritten; other selected files are
                            // left as they are but still count toward the progress value.
                            if (template.Path.EndsWith(".repx"))
                            {
                                var report = new XtraReport();
                                report.LoadLayout(template.Path);

                                // Only the top-level controls of each band are passed on; SetFont
                                // recurses into their children itself.
                                foreach (XRControl band in report.Bands)
                                {
                                    foreach (XRControl control in band.Controls)
                                    {
                                        SetFont(control, viewModel.SelectedFont);
                                    }
                                }

                                report.SaveLayout(template.Path);
                            }
                            else if (template.Path.EndsWith(".rtf"))
                            {
                                // For RTF files the font name of the entire text is replaced and
                                // the file rewritten; font sizes remain as they were.
                                using (var server = new RichEditDocumentServer())
                                {
                                    server.RtfText = File.ReadAllText(template.Path);
                                    server.Document.SelectAll();

                                    var characterProperties = server.Document.BeginUpdateCharacters(server.Document.Range);
                                    characterProperties.FontName = viewModel.SelectedFont;
                                    server.Document.EndUpdateCharacters(characterProperties);

                                    File.WriteAllText(template.Path, server.RtfText);
                                }
                            }

                            waitDialog.Value++;
                        }

                        // Runs once, after all files are rewritten, so later reads pick up the
                        // changed files rather than cached ones.
                        Program.ClearTemplateCache();
                    }
                }
            };

            var dialog = new ChildWindow(viewModel, view, "Schriftart ändern", Strings.Cancel, callback);
            dialog.ShowModal();
        }

        private bool CanChangeFont(object parameter)
        {
            return CurrentCategory != null;
        }

        /// <summary>
        /// Sets the font name on a control and, recursively, on its children, keeping style and
        /// unit. Given Arial 12 Bold, SetFont(c, "Calibri") yields Calibri 12 Bold, and SetFont(c,
        /// "Calibri", 10) yields Calibri 10 Bold.
        /// </summary>
        public static void SetFont(XRControl parent, string fontName, float? fontSize = null)
        {
            // Rich text keeps its fonts inside the RTF, so its content is rewritten through a
            // document server, and the method returns without touching the control's own Font or
            // children.
            if (parent is XRRichText)
            {
                using (var server = new RichEditDocumentServer())
                {
                    var control = (XRRichText)parent;

                    server.RtfText = control.Rtf;
                    server.Document.SelectAll();
                    var characterProperties = server.Document.BeginUpdateCharacters(server.Document.Range);
                    characterProperties.FontName = fontName;
                    server.Document.EndUpdateCharacters(characterProperties);
                    control.Rtf = server.RtfText;
                }

                return;
            }

            // Ankreuzkästchen-Überschriften automatisch im Handling ausklammern
            if (parent.Name.Contains("_CheckMarkCell"))
                return;

            // A control without a font gets the requested size, or 9 when none is given; otherwise
            // its size is kept unless one is passed in.
            parent.Font = parent.Font == null
                ? new Font(fontName, fontSize ?? 9)
                : new Font(fontName, fontSize ?? parent.Font.Size, parent.Font.Style, parent.Font.Unit);

            // Children receive only the font name, so an explicit size affects this control alone
            // and each child keeps its own size.
            foreach (XRControl child in parent.Controls)
            {
                SetFont(child, fontName);
            }
        }

        /// <summary>
        /// Offers the category's template files from MainData for selection and copies the chosen
        /// ones over the local files, then reloads the category.
        /// </summary>
        public void RestoreTemplates(object parameter)
        {
            // The category directory is made relative by removing the Folder.DynamicData part and
            // the leading backslash, so a directory DynamicData\X is looked up as "X".
            var templates = MainData.GetFileList(
                currentCategory.Directory.Replace(Folder.DynamicData, string.Empty).TrimStart('\\'),
                currentCategory.Extension, true);

            // The dialog shows the listed files sorted by name, each wrapped in a TemplateInfo.
            var viewModel = new TemplateSelectionViewModel(templates
                .Select(f => new TemplateInfo(f, new byte[0], null)).OrderBy(t => t.Name));

            var view = new TemplateSelectionView();

            var childWindow = new ChildWindow(viewModel, view, "Wiederherstellen", "Abbrechen", result =>
            {
                // A cancelled or closed dialog, or a confirmed one with nothing selected, changes
                // nothing.
                if ((result ?? false) == false)
                {
                    return;
                }

                var list = viewModel.Templates.Where(t => t.IsSelected).Select(t => t.Object).ToArray();

                if (list.Length == 0)
                {
                    return;
                }

                // The progress display is ended in the finally block even if a copy throws, and in
                // that case the category is not reloaded.
                MainWindow.BeginProgress("Die gewählten Vorlagen werden wiederhergestellt...", 0);

                try
                {
                    foreach (var template in list)
                    {
                        // Each template path is relative, so the target is the same relative path
                        // under Folder.DynamicData, and an existing file is overwritten.
                        MainData.CopyFile(template.Path, Path.Combine(Folder.DynamicData, template.Path), true);
                    }

                    CurrentCategory.ReloadTemplates();
                }
                finally
                {
                    MainWindow.EndProgress();
                }
            });

            childWindow.ShowModal();
        }

        public bool CanRestoreTemplates(object parameter)
        {
            return CurrentCategory != null;
        }

        /// <summary>
        /// Copies the current template to the next free "&lt;name&gt; - Kopie (n)" path, gives a
        /// checked report copy a new identity, copies a matching .txt file along with it and
        /// selects the copy.
        /// </summary>
        private void CopyTemplate(object parameter)
        {
            var sourcePath = CurrentTemplate.Path;

            string targetPath = null;

            int n = 0;
            string fileNamePrefix = null;
            string fileNameXml = null;

            // A source that is already a copy continues its numbering. " - Kopie (" is 10
            // characters long, so posCopyIndicator + 10 is where the number begins.
            var posCopyIndicator = sourcePath.IndexOf(" - Kopie (");

            if(posCopyIndicator >= 0)
            {
                var posClosingParenthesis = sourcePath.IndexOf(")", posCopyIndicator);

                if (posClosingParenthesis > 0)
                {
                    // For "A - Kopie (3).repx" this gives "3", so n becomes 3, the prefix ends
                    // with "(" and the suffix is ").repx".
                    var indexString = sourcePath.Substring(posCopyIndicator+10, posClosingParenthesis-(posCopyIndicator+10));

                    if (indexString.All(char.IsDigit))
                    {
                        n = int.Parse(indexString);
                        fileNamePrefix = sourcePath.Substring(0, posCopyIndicator+10);
                        fileNameXml = sourcePath.Substring(posClosingParenthesis);
                    }
                }
            }

            // A source that is not a copy starts at n = 0 with the prefix "A - Kopie (" and the
            // suffix ").repx", so the first candidate is "A - Kopie (1).repx".
            if (fileNamePrefix == null)
            {
                fileNamePrefix = Path.Combine(Path.GetDirectoryName(sourcePath),
                Path.GetFileNameWithoutExtension(sourcePath) + " - Kopie (");
            }

            if (fileNameXml == null)
            {
                fileNameXml = ")" + Path.GetExtension(sourcePath);
            }

            // targetPath starts null, so at least one candidate is built; n then rises until a
            // path is free. If "(4)" exists, "(5)" is taken.
            while (targetPath == null || DiskProxy.FileExists(targetPath))
            {
                targetPath = fileNamePrefix + (++n) + fileNameXml;
            }

            using (new WaitCursor())
            {
                // A .txt file with the same base name as a template is treated as belonging to it
                // and is copied to the matching name.
                var sourceTextFile = Path.ChangeExtension(sourcePath, ".txt" );
                var targetTextFile = Path.ChangeExtension(targetPath, ".txt");

                // Copied without overwrite; the loop above picked a path that did not exist.
                File.Copy(sourcePath, targetPath);

                // Vorlage ggf. mit neuer eindeutiger Vorlagen-ID füllen (damit im Ankreuzzeugnis beide Vorlagen angezeigt werden)
                try
                {
                    // Files that cannot be loaded as a report layout land in the catch block; the
                    // copy then stays byte for byte like the source.
                    XtraReport report = new XtraReport();
                    report.LoadLayout(targetPath);

                    if (report.Name.StartsWith("CheckedReport_"))
                    {
                        report.Name = "CheckedReport_" + Guid.NewGuid().ToString("N");
                    }

                    report.SaveLayout(targetPath);
                }
                catch (Exception e)
                {
                    // The failure is only logged; the copy, the .txt copy and the reload below
                    // still happen.
                    Event.LogException(e);
                }

                if (DiskProxy.FileExists(sourceTextFile))
                {
                    File.Copy(sourceTextFile, targetTextFile, true);
                }

                CurrentCategory.ReloadTemplates();
                // The reload creates new TemplateInfo objects, so the copy is selected again by
                // comparing its path.
                CurrentTemplate = CurrentCategory.Templates.FirstOrDefault(t => t.Path == targetPath);
            }
        }

        private bool CanCopyTemplate(object parameter)
        {
            return CurrentTemplate != null;
        }
    }
}
