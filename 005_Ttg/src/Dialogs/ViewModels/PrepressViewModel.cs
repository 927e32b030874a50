/*
 * Holds the state of a print-preparation dialog where the user picks a detail template, header,
 * grades block and footer template, print flags, a school year, a term and non-grade subjects for
 * the students chosen in a nested student selection. The constructors fill the template lists from
 * folders on disk, put fixed "none" entries at the top and then run the class-change handler. That
 * handler rebuilds the school-year and subject lists, picks a year and term, and calls Load.
 * Choices are saved under keys that start with the category; for Reports and CheckedReports the
 * key also carries the class year, and for CheckedReports the term as well, so each class year
 * keeps its own settings. Before the student selection switches class, Save stores the old
 * choices; after the switch, Load restores the new class's choices. Selecting a detail template
 * from the dynamic report folder can rewrite that template file on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.IO;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Load and Save write and read the user's choices under category-based keys, and Proceed
    /// returns true with no checks.
    /// </summary>
    public sealed class PrepressViewModel : ViewModelBase, IPersistent, IProceedControl
    {
        #region [ Constants ]

        /// <summary>
        /// These file names are not read from disk; they act as the Path of placeholder
        /// TemplateInfo entries. Save stores Path.GetFileName of them like any real template, so
        /// Load can match them again by name.
        /// </summary>
        public const string UseNoHeader = "Keinen Kopfbereich verwenden.repx";
        public const string UseNoFooter = "Keinen Fußbereich verwenden.repx";
        public const string UseNoGradesBlock = "Keinen Notenblock verwenden.repx";
        public const string UseInternalGradesBlock = "Notenblock aus Hauptbereichsvorlage verwenden.repx";

        #endregion

        #region [ Variables ]

        /// <summary>
        /// Mutable backing list behind DetailTemplates; for the Lists category two named entries
        /// are removed from it after loading.
        /// </summary>
        private readonly List<TemplateInfo> detailTemplates;
        private readonly List<TemplateInfo> headerTemplates;
        /// <summary>
        /// Observable because the SelectedDetailTemplate setter swaps the placeholder at index 0
        /// each time a detail template is chosen.
        /// </summary>
        private readonly ObservableCollection<TemplateInfo> gradesBlockTemplates;
        private readonly List<TemplateInfo> footerTemplates;
        /// <summary>
        /// Rebuilt on every class change. Index 0 comes from the class's last promotion, and each
        /// later index steps 2 timestamp units further back, so SelectedClassYear can subtract the
        /// index from the class year.
        /// </summary>
        private readonly ObservableCollection<string> schoolYears;        
        private string selectedSchoolYear;
        private int selectedTerm;        
        private string category;     
        private TemplateInfo selectedDetailTemplate;
        private TemplateInfo selectedGradesBlockTemplate;
        private TemplateInfo selectedHeaderTemplate;
        private TemplateInfo selectedFooterTemplate;              
        private bool isPagePreventionEnabled;
        private bool isUseWholePageEnabled;
        private bool isDirectPrintEnabled;
        private bool isPageBreakEnabled;
        private bool isPrintSecondaryContactEnabled;
        private bool isDuplexEnabled;
        private string duplexPageOrder;
        private ICommand showPrintingOptionsCommand;
        private ICommand proceedCommand;        
        private DateTime? reportIssueDate;
        private string previousClassName;       
        /// <summary>
        /// Class last handled by OnAfterSchoolClassChanged; null until one is chosen. The
        /// SelectedSchoolYear setter uses it to recompute PreviousClassName.
        /// </summary>
        private SchoolClass schoolClass;                             

        /// <summary>
        /// Non-grade subjects the user can tick; Save stores the ticked titles joined by '|', and
        /// the class-change handler restores them.
        /// </summary>
        private readonly ObservableCollection<SelectableObject<Subject>> selectedJudgements; 

        #endregion

        #region [ Constructors ]

        /// <summary>
        /// Reads detail templates from the checked-report folder when category is "CheckedReports",
        /// otherwise from the normal report folder, and reads header, grades-block and footer
        /// templates from their own folders. Title is "Zeugnisse" whatever the category.
        /// </summary>
        public PrepressViewModel(bool isHistoryMode, string category = "Reports")
            : this()
        {
            // The category must be non-null because it prefixes every settings key and picks the
            // template folder.
            Release.Validate<ArgumentNullException>(category != null, null);
            Category = category;
            var path = category == "CheckedReports" ? Folder.DynamicCheckedReportTemplates : Folder.DynamicReportTemplates;
            // Both .repx and .crep files count as detail templates, but only .repx files are
            // opened later to look for an embedded grades block.
            var detailTemplateFilePaths = (DiskProxy.GetFiles(path, "*.repx", SearchOption.TopDirectoryOnly)
                                         .Concat(DiskProxy.GetFiles(path, "*.crep", SearchOption.TopDirectoryOnly))).ToArray();

            var headerTemplateFilePaths = DiskProxy.GetFiles(Folder.DynamicReportHeaderTemplates, "*.repx", SearchOption.TopDirectoryOnly);
            var gradesBlockFilePaths = DiskProxy.GetFiles(Folder.DynamicReportGradesBlockTemplates, "*.repx", SearchOption.TopDirectoryOnly);
            var footerTemplateFilePaths = DiskProxy.GetFiles(Folder.DynamicReportFooterTemplates, "*.repx", SearchOption.TopDirectoryOnly);

            // OrderBy on StartsWith("~") sorts false before true, so names starting with "~" go to
            // the end, then each group is alphabetical: "~Old", "B", "A" become "A", "B", "~Old".
            this.detailTemplates = new List<TemplateInfo>(detailTemplateFilePaths.Select(f => new TemplateInfo(f))
                .OrderBy(t => t.Name.StartsWith("~")).ThenBy(t => t.Name));
            this.DetailTemplates = new ReadOnlyCollection<TemplateInfo>(this.detailTemplates);

            // Files whose path contains the parenthesised marker text are left out, so the user
            // cannot pick them here.
            this.headerTemplates = new List<TemplateInfo>(headerTemplateFilePaths.Where(f => !f.Contains("(wird automatisch für mehrseitige Zeugnisse benutzt)"))
                .Select(f => new TemplateInfo(f)).OrderBy(f => f.Name));
            this.HeaderTemplates = new ReadOnlyCollection<TemplateInfo>(this.headerTemplates);

            // This list gets no placeholder here; the SelectedDetailTemplate setter inserts one at
            // index 0 once a detail template is selected.
            this.gradesBlockTemplates = new ObservableCollection<TemplateInfo>(gradesBlockFilePaths.Select(f => new TemplateInfo(f))
                .OrderBy(t => t.Name.StartsWith("~")).ThenBy(t => t.Name));
            this.GradesBlockTemplates = new ReadOnlyObservableCollection<TemplateInfo>(this.gradesBlockTemplates);

            this.footerTemplates = new List<TemplateInfo>(footerTemplateFilePaths.Where(f => !f.Contains("(wird automatisch für mehrseitige Zeugnisse benutzt)"))
                .Select(f => new TemplateInfo(f)).OrderBy(f => f.Name));
            this.FooterTemplates = new ReadOnlyCollection<TemplateInfo>(this.footerTemplates);

            // The "no header" and "no footer" entries are inserted after sorting so they stay at
            // index 0 of their lists.
            var ti = new TemplateInfo(UseNoHeader);
            var tif = new TemplateInfo(UseNoFooter);
            this.headerTemplates.Insert(0, ti);
            this.footerTemplates.Insert(0, tif);
            Title = "Zeugnisse";
            this.IsHistoryMode = isHistoryMode;
            // Runs last because it ends in Load, which looks up saved file names in the lists
            // built above.
            this.OnAfterSchoolClassChanged();
        }

        /// <summary>
        /// Takes detail templates from the caller's directory in file-system order, without
        /// sorting, and offers only the "none" entries for header and footer and an empty
        /// grades-block list. Title is chosen from the category; an unlisted category leaves Title
        /// unchanged.
        /// </summary>
        public PrepressViewModel(string category, string templateDirectory, bool isHistoryMode)
            : this()
        {
            Release.Validate<ArgumentNullException>(category != null, null);
            Category = category;
            string[] detailTemplateFilePaths = DiskProxy.GetFiles(templateDirectory, "*.repx", SearchOption.TopDirectoryOnly)
                                                .Concat(DiskProxy.GetFiles(templateDirectory, "*.crep", SearchOption.TopDirectoryOnly)).ToArray();

            this.detailTemplates = new List<TemplateInfo>(detailTemplateFilePaths.Select(f => new TemplateInfo(f)));
            this.DetailTemplates = new ReadOnlyCollection<TemplateInfo>(this.detailTemplates);

            this.gradesBlockTemplates = new ObservableCollection<TemplateInfo>();
            this.GradesBlockTemplates = new ReadOnlyObservableCollection<TemplateInfo>(this.gradesBlockTemplates);

            this.headerTemplates = new List<TemplateInfo>();
            this.HeaderTemplates = new ReadOnlyCollection<TemplateInfo>(this.headerTemplates);

            this.footerTemplates = new List<TemplateInfo>();
            this.FooterTemplates = new ReadOnlyCollection<TemplateInfo>(this.footerTemplates);

            TemplateInfo ti = new TemplateInfo(UseNoHeader);
            TemplateInfo tif = new TemplateInfo(UseNoFooter);
            this.headerTemplates.Insert(0, ti);
            this.footerTemplates.Insert(0, tif);

            if (category == "Reports")
            {
                Title = "Zeugnisse";
            }
            if (category == "CheckedReports")
            {
                Title = "Ankreuzzeugnisse";
            }
            if (category == "Lists")
            {
                Title = "Listen";
                // If no entry has that name, FirstOrDefault gives null and List.Remove(null) just
                // returns false, so a missing template causes no error.
                this.detailTemplates.Remove(this.detailTemplates.FirstOrDefault(t => t.Name == "Klassenübersicht"));
                this.detailTemplates.Remove(this.detailTemplates.FirstOrDefault(t => t.Name == "Textbausteinübersicht"));
            }
            if (category == "Labels")
            {
                Title = "Berichte";
            }
            if (category == "References")
            {
                Title = "Laufbahn";
            }
            this.IsHistoryMode = isHistoryMode;
            this.OnAfterSchoolClassChanged();
        }

        #endregion

        /// <summary>
        /// Shared setup for both public constructors. The student-selection events tie saving and
        /// loading to class switches: the old class's choices are stored under its own key before
        /// the new class's key is used.
        /// </summary>
        private PrepressViewModel()
        {
            this.schoolYears = new ObservableCollection<string>();
            this.SchoolYears = new ReadOnlyObservableCollection<string>(this.schoolYears);
            this.selectedJudgements = new ObservableCollection<SelectableObject<Subject>>();
            this.SelectedJudgements = new ReadOnlyObservableCollection<SelectableObject<Subject>>(this.selectedJudgements);
            // Only terms 1 and 2 can be chosen.
            this.Terms = new ReadOnlyCollection<int>(new[] { 1, 2 });

            // student selection
            this.StudentSelection = new StudentSelectionViewModel();
            this.StudentSelection.BeforeSchoolClassChanged += (s, a) => this.OnBeforeSchoolClassChanged();
            this.StudentSelection.AfterSchoolClassChanged += (s, a) => this.OnAfterSchoolClassChanged();
        }

        #region [ Properties ]

        public StudentSelectionViewModel StudentSelection { get; private set; }

        public ReadOnlyObservableCollection<string> SchoolYears { get; private set; }

        public ReadOnlyCollection<int> Terms { get; private set; }

        /// <summary>
        /// Summary text of the ticked subjects; set only by UpdatePageBreakJudgements.
        /// </summary>
        public string PageBreakJudgements { get; private set; }

        /// <summary>
        /// Changing the year recomputes PreviousClassName, because GetPreviousClassName compares
        /// this year with the main window's current year.
        /// </summary>
        public string SelectedSchoolYear
        {
            get { return this.selectedSchoolYear; }
            set
            {
                if (this.selectedSchoolYear != value)
                {
                    this.selectedSchoolYear = value;
                    RaisePropertyChanged("SelectedSchoolYear");
                    RaisePropertyChanged("IsHistoryMode");
                    if (this.schoolClass != null)
                    {
                        this.PreviousClassName = this.GetPreviousClassName(this.schoolClass);
                    }
                }
            }
        }

        public int SelectedTerm
        {
            get { return this.selectedTerm; }
            set
            {
                if (this.selectedTerm != value)
                {
                    this.selectedTerm = value;
                    RaisePropertyChanged("SelectedTerm");
                    RaisePropertyChanged("IsHistoryMode");
                }
            }
        }

        /// <summary>
        /// Subtracts the year's index in SchoolYears from the class year: class year 4 with the
        /// third entry selected (index 2) gives 2. It needs a selected class with a class year, and
        /// a year not in the list gives IndexOf -1, so the result is class year plus 1.
        /// </summary>
        public int SelectedClassYear
        {
            get
            {
                return (this.StudentSelection.SelectedSchoolClass.ClassYear.Value - this.SchoolYears.IndexOf(this.SelectedSchoolYear));
            }
        }

        /// <summary>
        /// Both flags are always false; OnAfterSchoolClassChanged still raises their change
        /// notifications.
        /// </summary>
        public bool IsHistoryClass
        {
            get { return false; }
        }

        public bool IsFutureClass
        {
            get { return false; }
        }

        public string Category
        {
            get { return this.category; }
            private set
            {
                if (this.category != value)
                {
                    this.category = value;
                    RaisePropertyChanged("Category");
                }
            }
        }

        public DateTime? ReportIssueDate
        {
            get { return this.reportIssueDate; }
            set
            {
                if (this.reportIssueDate != value)
                {
                    this.reportIssueDate = value;
                    RaisePropertyChanged("ReportIssueDate");
                }
            }
        }

        public ReadOnlyCollection<TemplateInfo> DetailTemplates { get; private set; }

        public ReadOnlyCollection<TemplateInfo> HeaderTemplates { get; private set; }

        public ReadOnlyObservableCollection<TemplateInfo> GradesBlockTemplates { get; private set; }

        public ReadOnlyCollection<TemplateInfo> FooterTemplates { get; private set; }

        /// <summary>
        /// Compared by reference, so a different TemplateInfo with the same path still counts as a
        /// change.
        /// </summary>
        public TemplateInfo SelectedDetailTemplate
        {
            get { return this.selectedDetailTemplate; }
            set
            {
                if (!ReferenceEquals(this.selectedDetailTemplate, value))
                {
                    this.selectedDetailTemplate = value;
                    RaisePropertyChanged("SelectedDetailTemplate");

                    // Add option
                    var containsPipe = false;
                    if (this.selectedDetailTemplate != null)
                    {
                        // The rewrite happens before the file is loaded below, so the check sees
                        // the grades table already moved into its own band.
                        if (this.selectedDetailTemplate.Path.StartsWith(Folder.DynamicReportTemplates))
                        {
                            MoveGradesBlockToBand(this.selectedDetailTemplate.Path);
                        }
                        // Only .repx layouts are opened; a .crep template or a null selection
                        // always ends with the "no grades block" placeholder.
                        if (Path.GetExtension(this.selectedDetailTemplate.Path).ToLower() == ".repx")
                        {
                            var xtraReport = new XtraReport();
                            xtraReport.LoadLayout(this.selectedDetailTemplate.Path);
                            containsPipe = xtraReport.Bands.Cast<Band>().Any(b => b.Name == "Notenblockbereich" && b.Controls.Cast<XRControl>().Any(c => c is XRTable && c.Name == "Notenblock"));
                        }
                    }
                    // Removing the old placeholder first keeps at most one placeholder in the
                    // list, always at index 0.
                    var itemToRemove = this.GradesBlockTemplates.FirstOrDefault(t => t.Path == UseInternalGradesBlock || t.Path == UseNoGradesBlock);
                    if (itemToRemove != null)
                        this.gradesBlockTemplates.Remove(itemToRemove);

                    var ti = new TemplateInfo(containsPipe ? UseInternalGradesBlock : UseNoGradesBlock);
                    this.gradesBlockTemplates.Insert(0, ti);
                    // An embedded block forces the internal placeholder; otherwise an existing
                    // grades-block choice is kept and the placeholder is selected only when
                    // nothing was chosen.
                    if (containsPipe || this.SelectedGradesBlockTemplate == null)
                        this.SelectedGradesBlockTemplate = ti;
                }
            }
        }

        public TemplateInfo SelectedHeaderTemplate
        {
            get { return this.selectedHeaderTemplate; }
            set
            {
                if (!ReferenceEquals(this.selectedHeaderTemplate, value))
                {
                    this.selectedHeaderTemplate = value;
                    RaisePropertyChanged("SelectedHeaderTemplate");
                }
            }
        }

        public TemplateInfo SelectedGradesBlockTemplate
        {
            get { return this.selectedGradesBlockTemplate; }
            set
            {
                if (!ReferenceEquals(this.selectedGradesBlockTemplate, value))
                {
                    this.selectedGradesBlockTemplate = value;
                    RaisePropertyChanged("SelectedGradesBlockTemplate");
                }
            }
        }

        public TemplateInfo SelectedFooterTemplate
        {
            get { return this.selectedFooterTemplate; }
            set
            {
                if (!ReferenceEquals(this.selectedFooterTemplate, value))
                {
                    this.selectedFooterTemplate = value;
                    RaisePropertyChanged("SelectedFooterTemplate");
                }
            }
        }                  

        public bool IsPagePreventionEnabled
        {
            get { return this.isPagePreventionEnabled; }
            set
            {
                if (this.isPagePreventionEnabled != value)
                {
                    this.isPagePreventionEnabled = value;
                    RaisePropertyChanged("IsPagePreventionEnabled");
                }
            }
        }

        public bool IsUseWholePageEnabled
        {
            get { return this.isUseWholePageEnabled; }
            set
            {
                if (this.isUseWholePageEnabled != value)
                {
                    this.isUseWholePageEnabled = value;
                    RaisePropertyChanged("IsUseWholePageEnabled");
                }
            }
        }

        public bool IsDirectPrintEnabled
        {
            get { return this.isDirectPrintEnabled; }
            set
            {
                if (this.isDirectPrintEnabled != value)
                {
                    this.isDirectPrintEnabled = value;
                    RaisePropertyChanged("IsDirectPrintEnabled");
                }
            }
        }

        public bool IsPageBreakEnabled
        {
            get { return this.isPageBreakEnabled; }
            set
            {
                if (this.isPageBreakEnabled != value)
                {
                    this.isPageBreakEnabled = value;
                    RaisePropertyChanged("IsPageBreakEnabled");
                }
            }
        }

        public bool IsPrintSecondaryContactEnabled
        {
            get { return this.isPrintSecondaryContactEnabled; }
            set
            {
                if (this.isPrintSecondaryContactEnabled != value)
                {
                    this.isPrintSecondaryContactEnabled = value;
                    RaisePropertyChanged("IsPrintSecondaryContactEnabled");
                }
            }
        }

        public bool IsDuplexEnabled
        {
            get { return this.isDuplexEnabled; }
            set
            {
                if (this.isDuplexEnabled != value)
                {
                    this.isDuplexEnabled = value;
                    RaisePropertyChanged("IsDuplexEnabled");
                }
            }
        }

        public string DuplexPageOrder
        {
            get { return this.duplexPageOrder; }
            set
            {
                if (this.duplexPageOrder != value)
                {
                    this.duplexPageOrder = value;
                    RaisePropertyChanged("DuplexPageOrder");
                }
            }
        }

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public ICommand ShowPrintingOptionsCommand
        {
            get { return this.showPrintingOptionsCommand ?? (this.showPrintingOptionsCommand = new RelayCommand(ShowPrintingOptions)); }
        }

        public ICommand ProceedCommand
        {
            get { return this.proceedCommand ?? (this.proceedCommand = new RelayCommand(p => RaiseRequestClose(true))); }
        }

        /// <summary>
        /// True only with a detail template and at least one ticked student; Reports and
        /// CheckedReports also need a header and a footer. The "none" placeholders are non-null, so
        /// they meet that need.
        /// </summary>
        public bool CanProceed
        {
            get
            {
                return (this.SelectedDetailTemplate != null &&
                        this.StudentSelection.Students.Any(s => s.IsSelected) &&
                        ((this.Category != "Reports" && this.Category != "CheckedReports") || (this.SelectedHeaderTemplate != null && this.SelectedFooterTemplate != null)));
            }
        }

        public string PreviousClassName
        {
            get { return this.previousClassName; }
            set
            {
                if (this.previousClassName != value)
                {
                    this.previousClassName = value;
                    RaisePropertyChanged("PreviousClassName");
                }
            }
        }

        public bool IsHistoryMode { get; private set; }

        public ReadOnlyObservableCollection<SelectableObject<Subject>> SelectedJudgements { get; }


        #endregion

        #region [ Methods ]

        /// <summary>
        /// Reworks a report layout file in place: controls above the "Notenblock" table go to a
        /// "Sonstiges" group header (level 1), the table goes to a "Notenblockbereich" group header
        /// (level 0), and the rest of the detail band moves up. Example: table at 100, other
        /// controls at 20, 60, 180 and 250, band 300 high. "Sonstiges" gets height 100, the grades
        /// band 80, the shift is 180, the remaining controls land at 0 and 70, and the detail band
        /// becomes 120 high. A later call finds no table in the detail band and returns early, so
        /// running it again leaves the file unchanged.
        /// </summary>
        private static void MoveGradesBlockToBand(string path)
        {
            var xtraReport = new XtraReport();
            xtraReport.LoadLayout(path);
            var reportDetailBand = xtraReport.Bands[BandKind.Detail];
            if (reportDetailBand == null)
                return;

            var gradesBlock = reportDetailBand.Controls.Cast<XRControl>().FirstOrDefault(c => c is XRTable && c.Name == "Notenblock");
            if (gradesBlock == null)
                return;

            // Captured before any moves, so only controls strictly higher than the table go to the
            // upper band.
            var controlsAbove = reportDetailBand.Controls.Cast<XRControl>().Where(c => c.TopF < gradesBlock.TopF).ToArray();

            var gradesBlockBand = xtraReport.Bands.Cast<Band>().FirstOrDefault(b => b is GroupHeaderBand && b.Name == "Notenblockbereich");
            // Existing bands with these names are reused; new ones start 1 high and get their real
            // height below.
            if (gradesBlockBand == null)
            {
                xtraReport.Bands.Add(gradesBlockBand = new GroupHeaderBand()
                {
                    Name = "Notenblockbereich",
                    Level = 0,
                    HeightF = 1
                });
            }

            var otherGradesBlockBand = xtraReport.Bands.Cast<Band>().FirstOrDefault(b => b is GroupHeaderBand && b.Name == "Sonstiges");
            if (otherGradesBlockBand == null)
            {
                xtraReport.Bands.Add(otherGradesBlockBand = new GroupHeaderBand()
                {
                    Name = "Sonstiges",
                    Level = 1,
                    HeightF = 1
                });
            }

            var firstTopF = gradesBlock.TopF;
            // Controls at the table's own top or lower stay in the detail band; the highest of
            // them sets the grades band height. With none, the detail band's height is used.
            var controlsDown = reportDetailBand.Controls.Cast<XRControl>().Where(c => c.Name != "Notenblock" && !controlsAbove.Contains(c)).ToArray();
            var distanceToGradesBlock = (controlsDown.Length == 0 ? reportDetailBand.HeightF : controlsDown.Min(c => c.TopF)) - gradesBlock.TopF;

            foreach (var c in controlsAbove)
                reportDetailBand.Controls.Remove(c);
            reportDetailBand.Controls.Remove(gradesBlock);
            otherGradesBlockBand.Controls.AddRange(controlsAbove);
            gradesBlockBand.Controls.Add(gradesBlock);
            otherGradesBlockBand.HeightF = firstTopF;
            gradesBlock.TopF = 0;
            gradesBlockBand.HeightF = distanceToGradesBlock;

            var x = firstTopF + distanceToGradesBlock;
            // The shift equals everything now shown above the detail band, so the remaining
            // controls keep their vertical spacing.
            foreach (XRControl control in reportDetailBand.Controls)
                control.TopF -= x;

            reportDetailBand.HeightF -= x;

            // Overwrites the template file at the same path.
            xtraReport.SaveLayout(path);
        }

        /// <summary>
        /// Loads the options model, then shows it in a modal child window; the close callback saves
        /// the model without looking at the result.
        /// </summary>
        private void ShowPrintingOptions(object parameter)
        {
            var viewModel = new PrintingOptionsViewModel();
            var view = new PrintingOptionsView();
            viewModel.Load();
            var childWindow = new ChildWindow(viewModel, view, Strings.Close, null, result => viewModel.Save());
            childWindow.ShowModal();
        }

        /// <summary>
        /// Runs while the old class is still selected, so Save writes under that class's year and
        /// term key.
        /// </summary>
        private void OnBeforeSchoolClassChanged()
        {
            this.Save();
        }

        /// <summary>
        /// Rebuilds the year list, picks the year and term, refreshes the subject list and its
        /// ticks, and then loads the saved settings for the new class. With no class selected it
        /// clears the subject data and still loads settings under the bare category key.
        /// </summary>
        private void OnAfterSchoolClassChanged()
        {
            this.schoolYears.Clear();

            var selectedSchoolClass = this.StudentSelection.SelectedSchoolClass;
            if (selectedSchoolClass != null)
            {
                // Same key rule as Load and Save; here it is used only to read the saved subject
                // titles.
                var category = this.Category == "Reports" || this.Category == "CheckedReports" ? this.Category + ".ClassYear" + selectedSchoolClass.GetClassYear() : this.Category;
                // A stored "Term" setting takes priority over the computed term.
                var term = (int?)Setting.Get("Term") ?? Promotion.GetCorrectTerm();
                if (this.Category == "CheckedReports")
                    category += ".Term" + selectedSchoolClass.GetClassTerm();
                
                // Produces ClassYear + 1 entries: class year 3 gives the stamps for steps 0, 1, 2
                // and 3, each 2 units earlier than the one before.
                for (int i = selectedSchoolClass.ClassYear.Value; i >= 0; i--)
                {
                    var nn = selectedSchoolClass.ClassYear.Value - i;

                    var stamp = new SchoolTimestamp(selectedSchoolClass.GetLastPromotion().Timestamp - 2 * nn);
                    var newStamp = stamp.SchoolYear;
                    schoolYears.Add(newStamp);
                }

                var mainWindowViewModel = ((MainWindowViewModel)MainWindow.Instance.DataContext);
                if (this.IsHistoryMode)
                {
                    // History mode picks the half-year before the main window's current one: from
                    // term 1 it takes the next entry in the list (one step back) with term 2, from
                    // term 2 it takes the same year with term 1.
                    if (term == 1)
                    {
                        var index = SchoolYears.IndexOf(mainWindowViewModel.CurrentYear);
                        this.SelectedSchoolYear = SchoolYears[++index];
                        this.SelectedTerm = 2;
                    }
                    else
                    {
                        this.SelectedSchoolYear = mainWindowViewModel.CurrentYear;
                        this.SelectedTerm = 1;
                    }
                }
                else
                {
                    // For an archived class the year comes from its last promotion with term 2;
                    // otherwise the current year and term are used, and this timestamp is not
                    // used.
                    int lastPromotion = selectedSchoolClass.LastPromotion.HasValue ? selectedSchoolClass.LastPromotion.Value - (selectedSchoolClass.IsArchived ? 0 : 2) : SchoolTimestamp.Current.Timestamp;
                    var schoolTimestamp = new SchoolTimestamp(lastPromotion);

                    this.SelectedSchoolYear = selectedSchoolClass.IsArchived ? schoolTimestamp.SchoolYear : SchoolTimestamp.Current.SchoolYear;
                    this.SelectedTerm = selectedSchoolClass.IsArchived ? 2 : SchoolTimestamp.Current.Term;
                }

                this.schoolClass = selectedSchoolClass;
                this.PreviousClassName = this.GetPreviousClassName(this.schoolClass);

                // Offers non-grade subjects that are visible for the class year, or that share a
                // tag with any student of the selection; in history mode every non-grade subject
                // is offered.
                selectedJudgements.Fill(
                    Subject.Repository.Where(subj => (subj.IsGrade == false &&
                                                      (IsHistoryMode || subj.GetVisibility(this.schoolClass.ClassYear) ||
                                                       this.StudentSelection.Students.Any(student => student.Object.HasIntersectingTags(subj)))))
                        .Select(s => new SelectableObject<Subject>(s)).Sort());

                // With no saved value the array is empty, so no subject gets ticked.
                var judgements = ((string)LoadValue(category + ".SelectedJudgement"))?.Split('|') ?? new string[0];
                foreach (var subj in this.SelectedJudgements)
                    subj.IsSelected = judgements.Any(t => subj.Object.Title == t);
            }
            else
            {
                this.PreviousClassName = null;
                foreach (var item in this.SelectedJudgements)
                {
                    item.IsSelected = false;
                }
                this.selectedJudgements.Clear();
            }

            this.UpdatePageBreakJudgements();

            // ensure that regular settings are loaded after the year setting was set
            this.Load();

            RaisePropertyChanged("IsHistoryClass");
            RaisePropertyChanged("IsFutureClass");
        }

        /// <summary>
        /// Joins the ticked subjects with "; ", using the abbreviation when it is non-empty and the
        /// title otherwise: "Music" (abbr "Mu") and "Reading" (no abbr) give "Mu; Reading".
        /// </summary>
        public void UpdatePageBreakJudgements()
        {
            this.PageBreakJudgements =
                string.Join("; ", from j in selectedJudgements where j.IsSelected select string.IsNullOrEmpty(j.Object.Abbreviation) ? j.Object.Title : j.Object.Abbreviation);
            RaisePropertyChanged("PageBreakJudgements");
        }

        /// <summary>
        /// Works out the class name for the selected year. An archived name keeps only the text
        /// between its last "(" and first ")", so "Old (3b)" becomes "3b". In the main window's
        /// current year that name is returned as is. Otherwise the class-year digits are replaced:
        /// with class year 3, "3b" becomes "2b", or stays "3b" when the last promotion is earlier
        /// than the current timestamp. An empty string means no name could be worked out.
        /// </summary>
        private string GetPreviousClassName(SchoolClass schoolClass)
        {
            var mainWindowViewModel = (MainWindowViewModel)MainWindow.Instance.DataContext;
            var className = schoolClass.ClassName;
            if (className == null)
                return string.Empty;

            var isArchived = schoolClass.IsArchived;
            if (isArchived)
            {
                var start = className.LastIndexOf("(", StringComparison.Ordinal);
                var end = className.IndexOf(")", StringComparison.Ordinal);
                if (start < 0 || end <= start)
                    return string.Empty;
                className = className.Substring(start + 1, end - (start + 1));
            }

            if (this.SelectedSchoolYear == mainWindowViewModel.CurrentYear)
                return className;

            var classYear = schoolClass.ClassYear;
            if (className.StartsWith(classYear.ToString()) | isArchived)
            {
                var classYearText = classYear.ToString();
                var index = className.IndexOf(classYearText, StringComparison.Ordinal);
                if (index < 0)
                    return string.Empty;
                // Only a match starting within the first few characters, as many as the class-year
                // text is long, is accepted.
                if (index >= classYearText.Length)
                    return string.Empty;

                var suffix = className.Remove(index, classYearText.Length);
                var previousClassYear = schoolClass.GetLastPromotion() < SchoolTimestamp.Current ? schoolClass.ClassYear : classYear - 1;
                return previousClassYear.ToString() + suffix;
            }

            return string.Empty;
        }

        public bool Proceed()
        {
            return true;
        }

        /// <summary>
        /// Builds the same key as Save. With no class selected, Reports and CheckedReports fall
        /// back to the bare category key.
        /// </summary>
        public bool Load()
        {
            var category = Category;
            if (Category == "Reports" || Category == "CheckedReports")
            {
                if (this.StudentSelection.SelectedSchoolClass != null)
                {
                    category = category + ".ClassYear" + this.StudentSelection.SelectedSchoolClass.GetClassYear();
                    if (Category == "CheckedReports")
                    {
                        category += ".Term" + this.StudentSelection.SelectedSchoolClass.GetClassTerm();
                    }
                }
            }
            // A saved header name that no longer matches any entry sets the selection to null.
            var headerFileName = (string)LoadValue(category + ".SelectedHeaderTemplate");
            if (headerFileName != null)
            {
                this.SelectedHeaderTemplate = this.HeaderTemplates.FirstOrDefault(t => Path.GetFileName(t.Path) == headerFileName);
            }

            // The grades block is restored before the detail template, so a detail template with
            // an embedded block then overrides it. A saved placeholder name only matches while a
            // placeholder is in the list.
            var gradesBlockFileName = (string)LoadValue(category + ".SelectedGradesBlockTemplate");
            if (gradesBlockFileName != null)
            {
                var template = this.GradesBlockTemplates.FirstOrDefault(t => Path.GetFileName(t.Path) == gradesBlockFileName);
                // Accepted only if the file still exists or the entry is one of the two
                // placeholders.
                if (template != null && (DiskProxy.FileExists(template.Path) || template.Path == UseInternalGradesBlock || template.Path == UseNoGradesBlock))
                    this.SelectedGradesBlockTemplate = template;
            }

            var detailFileName = (string)LoadValue(category + ".SelectedDetailTemplate");
            if (detailFileName != null)
            {
                this.SelectedDetailTemplate = this.DetailTemplates.FirstOrDefault(t => Path.GetFileName(t.Path) == detailFileName);
            }

            var footerFileName = (string)LoadValue(category + ".SelectedFooterTemplate");
            if (footerFileName != null)
            {
                this.SelectedFooterTemplate = this.FooterTemplates.FirstOrDefault(t => Path.GetFileName(t.Path) == footerFileName);
            }

            this.IsPagePreventionEnabled = (bool?)LoadValue(category + ".IsPagePreventionEnabled") ?? false;
            this.IsUseWholePageEnabled = (bool?)LoadValue(category + ".IsUseWholePageEnabled") ?? false;
            this.IsPageBreakEnabled = (bool?)LoadValue(category + ".IsPageBreakEnabled") ?? false;
            this.IsPrintSecondaryContactEnabled = (bool?)LoadValue(category + ".IsPrintSecondaryContactEnabled") ?? false;
            // The issue date is one global setting shared by all categories; it defaults to today.
            this.ReportIssueDate = (DateTime?)Setting.Get("ReportIssueDate") ?? MyDateTime.Today;
            this.IsDuplexEnabled = (bool?)LoadValue(category + ".Duplex.IsEnabled") ?? false;
            // The page order defaults to "4,1,2,3" when nothing is stored.
            this.DuplexPageOrder = (string)LoadValue(category + ".Duplex.PageOrder") ?? "4,1,2,3";

            return true;
        }

        /// <summary>
        /// A null selection is not written, so the value stored before stays in place.
        /// </summary>
        public bool Save()
        {
            var category = Category;
            if (Category == "Reports" || Category == "CheckedReports")
            {
                if (this.StudentSelection.SelectedSchoolClass != null)
                {
                    category = category + ".ClassYear" + this.StudentSelection.SelectedSchoolClass.GetClassYear();
                    if (Category == "CheckedReports")
                    {
                        category += ".Term" + this.StudentSelection.SelectedSchoolClass.GetClassTerm();
                    }
                }
            }
            if (this.SelectedHeaderTemplate != null)
            {
                SaveValue(category + ".SelectedHeaderTemplate", Path.GetFileName(this.SelectedHeaderTemplate.Path));
            }
            if (this.SelectedGradesBlockTemplate != null)
            {
                SaveValue(category + ".SelectedGradesBlockTemplate", Path.GetFileName(this.SelectedGradesBlockTemplate.Path));
            }
            if (this.SelectedFooterTemplate != null)
            {
                SaveValue(category + ".SelectedFooterTemplate", Path.GetFileName(this.SelectedFooterTemplate.Path));
            }
            if (this.SelectedDetailTemplate != null)
            {
                SaveValue(category + ".SelectedDetailTemplate", Path.GetFileName(this.SelectedDetailTemplate.Path));
            }
            SaveValue(category + ".IsPagePreventionEnabled", this.IsPagePreventionEnabled);
            SaveValue(category + ".IsUseWholePageEnabled", this.IsUseWholePageEnabled);
            SaveValue(category + ".IsPageBreakEnabled", this.IsPageBreakEnabled);
            SaveValue(category + ".IsPrintSecondaryContactEnabled", this.IsPrintSecondaryContactEnabled);
            SaveValue(category + ".Duplex.IsEnabled", this.IsDuplexEnabled);
            SaveValue(category + ".Duplex.PageOrder", this.DuplexPageOrder);

            if (this.ReportIssueDate.HasValue)
            {
                Setting.Set("ReportIssueDate", this.ReportIssueDate);
            }

            // Save the selected judgements, when history mode is false
            if (!IsHistoryMode)
            {
                var judgmentList = new StringBuilder();
                foreach (var j in this.SelectedJudgements.Where(s => s.IsSelected))
                {
                    if (judgmentList.Length > 0) judgmentList.Append("|");
                    judgmentList.Append(j.Object.Title);
                }
                // Nothing is written when no subject is ticked, so an earlier saved list stays and
                // comes back on the next class change.
                if (judgmentList.Length > 0)
                    SaveValue(category + ".SelectedJudgement", judgmentList.ToString());
            }

            return true;
        }

        #endregion

        /// <summary>
        /// True when the system reports at least one installed printer.
        /// </summary>
        public static bool HasPrinterInstalled()
        {
            return PrinterSettings.InstalledPrinters.Count > 0;
        }
    }
}
