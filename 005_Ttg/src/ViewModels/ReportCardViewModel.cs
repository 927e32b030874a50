/*
 * Drives the report card workspace: the user picks a school class and a student, edits grade and
 * judgement ratings, absences and checked-report sentences, and starts printing or preview. Load
 * rebuilds the class list and restores settings. The CurrentSchoolClass setter then fills Students
 * and picks a student, and the CurrentStudent setter saves the outgoing student's ratings and
 * rebuilds Grades, Judgements and CheckedReports. The historyYear and historyTerm fields are
 * shared by the history absence properties, the term navigation commands and IsCheckedReportMode.
 * The static CreateMergedReport renders one report per selected student through LoadReport,
 * reworks checked-report tables and page layout, then archives, prints or merges them into one
 * preview.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using DevExpress.Utils.Extensions;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraPrinting.NativeBricks;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.Crosswise;
using Jalbebex.Ttg.Crosswise.Models;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Dialogs;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Threading;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Extensions;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.IO;
using Jalbebex.Ttg.Reporting;
using Jalbebex.Ttg.Smithy.Models;
using Jalbebex.Ttg.Smithy.Services;
using Jalbebex.Ttg.Views;
using TextBox = System.Windows.Controls.TextBox;

#endregion

namespace Jalbebex.Ttg.ViewModels
{
	/// <summary>
	/// Workspace bound by the report card view. It implements IPersistent, so other code can call
	/// Load and Save on it, as Search does on whatever workspace is active.
	/// </summary>
	[ DesignerCategory( "Code" ) ]
	public sealed class ReportCardViewModel : WorkspaceViewModel, IPersistent
	{
		#region Constructors

		/// <summary>
		/// Creates empty, non-null collections so bindings work before Load has run, and so does
		/// the CurrentStudent setter, which enumerates Grades before replacing it. Repository data
		/// is read only in Load.
		/// </summary>
		public ReportCardViewModel( MainWindowViewModel mainWindowViewModel )
		{
			this.schoolClasses = new ObservableCollection<SchoolClass>();
			// The read-only wrapper means only this class changes which classes are offered.
			this.SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>( this.schoolClasses );
			this.Students = new ObservableCollection<Student>();
			this.Grades = new ObservableCollection<Rating>();
			this.Judgements = new ObservableCollection<Rating>();
			this.checkedReportTemplates = new List<CheckedReportTemplate>();
			this.CheckedReports = new ObservableCollection<CheckedReport>();

			this.Title = "Zeugnis";
			this.HelpId = "00E";

			// Kept for Search, which saves, closes and later reshows the main window's active
			// workspace.
			this.mainWindowViewModel = mainWindowViewModel;
			this.TextModulePanel = new TextModulePanelViewModel();
		}

		#endregion

		#region Properties
        /// <summary>
        /// Load replaces both the wrapped list and this wrapper and raises one change for the whole
        /// property, instead of per-item notifications.
        /// </summary>
        public ReadOnlyObservableCollection<SchoolClass> SchoolClasses
		{
			get;
			private set;
		}

		/// <summary>
		/// Switching class saves the current student's ratings, publishes the class through Active,
		/// rebuilds Students and chooses a student. It then realigns history mode to the new
		/// class's current year and term, or switches it off.
		/// </summary>
		public SchoolClass CurrentSchoolClass
		{
			get { return this.currentSchoolClass; }
			set
			{
				if ( this.currentSchoolClass != value )
				{
					// This is the only save of the outgoing student: the field is cleared directly
					// below, so the CurrentStudent setter sees no previous student to save.
					if ( this.CurrentStudent != null )
						this.SaveRatings();

					this.currentSchoolClass = value;
					this.RaisePropertyChanged( "CurrentSchoolClass" );
					Active.SetSchoolClass( this.currentSchoolClass );

					// Cleared through the field, not the property, so the setter call below
					// neither saves again nor aborts on a checked report that fails to save.
					this.currentStudent = null;
					// The AllSchoolClasses wildcard lists every student in the repository. Any
					// other value, including null, keeps only the students whose SchoolClass is
					// that value.
					var students = this.currentSchoolClass != Wildcard.AllSchoolClasses ? Student.Repository.Where( ( Student s ) => s.SchoolClass == this.currentSchoolClass ) : Student.Repository.AsEnumerable();
					this.Students = new ObservableCollection<Student>( students.Sort() );
					this.RaisePropertyChanged( "Students" );

					// Prefers the globally active student when it belongs to the new class or the
					// wildcard is chosen. Otherwise it takes the first student of the sorted list,
					// or null for an empty class.
					var currentStudent = Active.Student != null && ( this.currentSchoolClass == Wildcard.AllSchoolClasses || Active.Student.SchoolClass == this.currentSchoolClass ) ? Active.Student : null;
					this.CurrentStudent = currentStudent ?? this.Students.FirstOrDefault();

					// History position relative to the new class: a position later than the
					// class's current year and term switches history off, otherwise history
					// restarts one term before the current term. Example: with the class at year
					// 5, term 2 and history at 5/1, SetHistoryToCurrent gives 5/2 and
					// GotoPreviousHistoryTerm then gives 5/1. History at 6/1 turns history off.
					if ( this.ShowHistory )
					{
						if ( this.CurrentStudent != null )
						{
							var year = this.CurrentSchoolClass.GetClassYear();
							var term = this.CurrentSchoolClass.GetClassTerm();
							if ( this.historyYear > year )
							{
								this.ShowHistory = false;
								this.SetHistoryToCurrent();
							}
							else if ( this.historyYear == year )
							{
								if ( this.historyTerm > term )
								{
									this.ShowHistory = false;
									this.SetHistoryToCurrent();
								}
								else
								{
									this.SetHistoryToCurrent();
									this.GotoPreviousHistoryTerm( null );
								}
							}
							else
							{
								this.SetHistoryToCurrent();
								this.GotoPreviousHistoryTerm( null );
							}
						}
						else
							this.ShowHistory = false;
					}
					else if ( this.CurrentStudent != null )
						this.SetHistoryToCurrent();

					// IsCheckedReportMode reads CurrentSchoolClass, so views bound to it and the
					// block visibility flags are told after each class change.
					this.RaisePropertyChanged( "IsCheckedReportMode" );
					this.RaisePropertyChanged( "IsGradesBlockVisible" );
					this.RaisePropertyChanged( "IsHistoryGradesBlockVisible" );
				}
			}
		}

		/// <summary>
		/// Replaced as a whole rather than edited, so the private setter's notification is what
		/// bindings observe.
		/// </summary>
		public ObservableCollection<Student> Students
		{
			get { return this.students; }
			private set
			{
				if ( this.students != value )
				{
					this.students = value;
					this.RaisePropertyChanged( "Students" );
				}
			}
		}

		/// <summary>
		/// Changing student first saves the outgoing one. It then rebuilds the grade and judgement
		/// lists from the new student's ratings and, in checked-report mode, a fresh set of checked
		/// reports. The averages, tendency and absence properties read CurrentStudent directly, so
		/// they are re-announced afterwards.
		/// </summary>
		public Student CurrentStudent
		{
			get { return this.currentStudent; }
			set
			{
				if ( this.currentStudent != value )
				{
					// Saving is skipped while IsLoading is set, so Load can reassign the selection
					// without writing anything.
					if ( this.currentStudent != null && !this.IsLoading )
					{
						// If a changed checked report fails to save, the switch is cancelled
						// before any field changes, and the old student stays selected.
						if ( this.IsCheckedReportMode && this.CurrentCheckedReport != null && this.CurrentCheckedReport.HasChanged )
						{
							if ( !this.CurrentCheckedReport.Save() )
								return;
						}

						this.SaveRatings();
					}

					this.currentStudent = value;
					this.RaisePropertyChanged( "CurrentStudent" );
					this.RaisePropertyChanged( "CurrensStudentVisitedYears" );
					( (RelayCommand) this.GotoPreviousStudentCommand ).RaiseCanExecuteChanged();
					( (RelayCommand) this.GotoNextStudentCommand ).RaiseCanExecuteChanged();
					// Active holds the shared selection that CurrentSchoolClass and Load read back
					// when they choose a student.
					Active.SetStudent( this.currentStudent );

					// Handlers are removed from the old grade ratings before the list is replaced,
					// so edits to a previous student's grades don't refresh this student's
					// averages.
					foreach ( var grade in this.Grades )
						grade.PropertyChanged -= this.OnGradeChanged;

					if ( this.currentStudent != null )
					{
						// A rating counts as a grade when its subject's IsGrade is true. Because
						// && binds tighter than ||, ratings marked IsVisible are listed in either
						// mode, and IsVisibleInHistory adds more only in history mode. Sorted by
						// subject position, then by title.
						var grades = this.currentStudent.Ratings.Where( r => r.Subject.IsGrade.GetValueOrDefault() && ( this.ShowHistory && r.IsVisibleInHistory || r.IsVisible ) ).OrderBy( r => r.Subject.Position ).ThenBy( r => r.Subject.Title );
						this.Grades = new ObservableCollection<Rating>( grades.ToList() );
					}
					else
						this.Grades.Clear();

					this.RaisePropertyChanged( "IsAnyGradeVisible" );
					this.RaisePropertyChanged( "IsGradesBlockVisible" );
					this.RaisePropertyChanged( "IsHistoryGradesBlockVisible" );

					foreach ( var grade in this.Grades )
						grade.PropertyChanged += this.OnGradeChanged;

					// Called once with null arguments, so IsAnyGradeFilled and the averages are
					// recomputed for the new list even if no grade ever changes.
					this.OnGradeChanged( this, null );

					if ( this.currentStudent != null )
					{
						// On a nullable value, IsGrade == false excludes subjects whose IsGrade is
						// null. The grade filter's GetValueOrDefault excludes them too, so such
						// ratings appear in neither list.
						var judgements = this.currentStudent.Ratings.Where( r => r.Subject.IsGrade == false && ( this.ShowHistory && r.IsVisibleInHistory || r.IsVisible ) ).OrderBy( r => r.Subject.Position ).ThenBy( r => r.Subject.Title );
						this.Judgements = new ObservableCollection<Rating>( judgements.ToList() );

						// Going through the setter saves and detaches the previous student's
						// report before the collection is replaced.
						this.CurrentCheckedReport = null;
						this.CheckedReports = new ObservableCollection<CheckedReport>();
						if ( this.IsCheckedReportMode )
						{
							// GetCheckedReports pairs the new student with every cached template.
							this.CheckedReports.Fill( this.GetCheckedReports() );

							// Restore last selected template
							var detailTemplateKey = "CheckedReports";
							// This is the key that the CurrentCheckedReport setter writes.
							// Example: class year 7, term 2 gives
							// PrepressViewModel.CheckedReports.ClassYear7.Term2.SelectedDetailTemplate.
							// Only a file name is stored, so the lookup compares file names, and a
							// name that matches no report falls back to the first one.
							detailTemplateKey += ".ClassYear" + this.CurrentSchoolClass.GetClassYear();
							detailTemplateKey += ".Term" + this.CurrentSchoolClass.GetClassTerm();
							var lastDetailTemplate = (string) AppConfig.GetValue( "PrepressViewModel." + detailTemplateKey + ".SelectedDetailTemplate" );
							if ( lastDetailTemplate != null )
								this.CurrentCheckedReport = this.CheckedReports.FirstOrDefault( ( CheckedReport r ) => Path.GetFileName( r.Template.Path ) == lastDetailTemplate ) ?? this.CheckedReports.FirstOrDefault();
							else
								this.CurrentCheckedReport = this.CheckedReports.FirstOrDefault();
						}
					}
					else
						this.Judgements.Clear();

					// The text module panel previews its modules with the new student.
					this.TextModulePanel.PreviewStudent = this.currentStudent;

					// These getters compute from CurrentStudent and have no setter of their own
					// that would notify after a student change.
					this.RaisePropertyChanged( "CurrentTendency" );
					this.RaisePropertyChanged( "Absence" );
					this.RaisePropertyChanged( "AbsenceWithoutExcuse" );
					this.RaisePropertyChanged( "AbsenceHistory" );
					this.RaisePropertyChanged( "AbsenceWithoutExcuseHistory" );
				}
			}
		}

		public TextModulePanelViewModel TextModulePanel
		{
			get;
			private set;
		}

		/// <summary>
		/// Current-term absence: both null arguments ask the student for the current values.
		/// Without a student the getter returns an empty string and the setter does nothing.
		/// </summary>
		public string Absence
		{
			get
			{
				if ( this.CurrentStudent == null )
					return string.Empty;

				return this.CurrentStudent.GetAbsence( null, null );
			}
			set
			{
				if ( this.CurrentStudent == null )
					return;

				this.CurrentStudent.SetAbsence( value );
				this.RaisePropertyChanged( "Absence" );
			}
		}

		/// <summary>
		/// Read from configuration on every get. Load raises the change after reloading settings.
		/// </summary>
		public string CheckMarkSubtitleFontFamily
		{
			get { return (string) AppConfig.GetValue( "CheckedReportStyle.CheckMarkSubtitleFontFamily" ); }
		} 

		/// <summary>
		/// Absence for the history term held in historyYear and historyTerm. Its value moves with
		/// the term navigation, which raises this property after each step.
		/// </summary>
		public string AbsenceHistory
		{
			get
			{
				if ( this.CurrentStudent == null )
					return string.Empty;

				return this.CurrentStudent.GetAbsenceHistory( this.historyYear, this.historyTerm );
			}
			set
			{
				if ( this.CurrentStudent == null )
					return;

				this.CurrentStudent.SetAbsenceHistory( this.historyYear, this.historyTerm, value );
				this.RaisePropertyChanged( "AbsenceHistory" );
			}
		}

		/// <summary>
		/// Unexcused absence for the current term, with the same empty-string and no-op rules as
		/// Absence.
		/// </summary>
		public string AbsenceWithoutExcuse
		{
			get
			{
				if ( this.CurrentStudent == null )
					return string.Empty;

				return this.CurrentStudent.GetAbsenceWithoutExcuse( null, null );
			}
			set
			{
				if ( this.CurrentStudent == null )
					return;

				this.CurrentStudent.SetAbsenceWithoutExcuse( value );
				this.RaisePropertyChanged( "AbsenceWithoutExcuse" );
			}
		}

		/// <summary>
		/// History counterpart of AbsenceWithoutExcuse, keyed by the same history year and term as
		/// AbsenceHistory.
		/// </summary>
		public string AbsenceWithoutExcuseHistory
		{
			get
			{
				if ( this.CurrentStudent == null )
					return string.Empty;

				return this.CurrentStudent.GetAbsenceWithoutExcuseHistory( this.historyYear, this.historyTerm );
			}
			set
			{
				if ( this.CurrentStudent == null )
					return;

				this.CurrentStudent.SetAbsenceWithoutExcuseHistory( this.historyYear, this.historyTerm, value );
				this.RaisePropertyChanged( "AbsenceWithoutExcuseHistory" );
			}
		}

		/// <summary>
		/// Maps the student's own WeightedAverage property, not CurrentWeightedAverage below, to
		/// one of three school types. The limits are read in Load (defaults 3.00 and 2.00) and the
		/// comparisons are strict. Example: 3.40 gives Hauptschule, exactly 3.00 or 2.50 gives
		/// Realschule, 1.80 gives Gymnasium, and 0 or less gives null, as does a missing student.
		/// </summary>
		public string CurrentTendency
		{
			get
			{
				if ( this.CurrentStudent == null )
					return null;

				var value = this.CurrentStudent.WeightedAverage;
				if ( value > this.intermediateSchoolLimit )
					return "Hauptschule";

				if ( value > this.grammarSchoolLimit )
					return "Realschule";

				if ( value > 0.0m )
					return "Gymnasium";

				return null;
			}
		}

		/// <summary>
		/// Switching report saves the old one unless loading and moves the sentence handlers to the
		/// new one. It remembers the new report's template file name per class year and term and
		/// loads the report. In checked-report mode it also reorders Judgements to follow the
		/// template.
		/// </summary>
		public CheckedReport CurrentCheckedReport
		{
			get { return this.currentCheckedReport; }
			set
			{
				if ( this.currentCheckedReport != value )
				{
					if ( this.currentCheckedReport != null )
					{
						// A failed save returns before anything changes. The notification at the
						// end still fires, so a bound selector re-reads the unchanged report.
						if ( !this.IsLoading && !this.currentCheckedReport.Save() )
							return;

						foreach ( var sentence in this.currentCheckedReport.Sentences )
							sentence.PropertyChanged -= this.SentencePropertyChanged;
					}

					this.currentCheckedReport = value;
					if ( this.currentCheckedReport != null )
					{
						var detailTemplateKey = "CheckedReports";
						detailTemplateKey += ".ClassYear" + this.CurrentSchoolClass.GetClassYear();
						detailTemplateKey += ".Term" + this.CurrentSchoolClass.GetClassTerm();
						// The file name is stored before Load runs, so it stays remembered even
						// when the report then fails to load.
						AppConfig.SetValue( "PrepressViewModel." + detailTemplateKey + ".SelectedDetailTemplate", Path.GetFileName( this.CurrentCheckedReport.Template.Path ) );

						// A report that fails to load leaves the selection empty and gets no
						// sentence handlers.
						if ( !this.currentCheckedReport.Load() )
							this.currentCheckedReport = null;
						else
						{
							foreach ( var sentence in this.currentCheckedReport.Sentences )
								sentence.PropertyChanged += this.SentencePropertyChanged;
						}

						if ( this.IsCheckedReportMode && this.currentCheckedReport != null )
						{
							var judgements = this.currentStudent.Ratings.Where( r => r.Subject.IsGrade == false && ( this.ShowHistory && r.IsVisibleInHistory || r.IsVisible ) ).OrderBy( r => r.Subject.Position ).ThenBy( r => r.Subject.Title ).ToList();
							// Keeps only judgements whose subject title, in square brackets, is
							// the text of a SubjectText hidden sentence, and orders them by that
							// sentence. Example: hidden sentences [Mathematik] at index 1 and
							// [Deutsch] at index 3 list Mathematik before Deutsch. Subjects with
							// no such sentence are left out.
							var judgementsPreset = (from j in judgements
													select new
														   {
															j,
															s = this.CurrentCheckedReport.HiddenSentences.FirstOrDefault( s => s.Type == CheckedReportEntryType.SubjectText && s.Text == "[" + j.Subject.Title + "]" )
														   }).Where( a => a.s != null ).OrderBy( a => this.CurrentCheckedReport.HiddenSentences.IndexOf( a.s ) ).Select( a => a.j ).ToArray();

							// A template without any such marker shows every judgement in the
							// normal subject order.
							if ( judgementsPreset.Length == 0 )
								judgementsPreset = judgements.ToArray();

							this.Judgements = new ObservableCollection<Rating>( judgementsPreset );
						}
					}
				}

				// Raised on every set, even when nothing changed or the save failed, so bindings
				// re-read the actual value.
				this.RaisePropertyChanged( "CurrentCheckedReport" );
			}
		}

		/// <summary>
		/// Any change to a sentence of the current report may change IsAnyCheckMarkFilled, which
		/// has no setter of its own.
		/// </summary>
		private void SentencePropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			this.RaisePropertyChanged( "IsAnyCheckMarkFilled" );
		}

		public ObservableCollection<Rating> Grades
		{
			get { return this.grades; }
			private set
			{
				if ( this.grades != value )
				{
					this.grades = value;
					this.RaisePropertyChanged( "Grades" );
				}
			}
		}

		/// <summary>
		/// Replaced by the CurrentStudent setter and, in checked-report mode, again by the
		/// CurrentCheckedReport setter in template order.
		/// </summary>
		public ObservableCollection<Rating> Judgements
		{
			get { return this.judgements; }
			private set
			{
				if ( this.judgements != value )
				{
					this.judgements = value;
					this.RaisePropertyChanged( "Judgements" );
				}
			}
		}

		public ObservableCollection<CheckedReport> CheckedReports
		{
			get { return this.checkedReports; }
			private set
			{
				if ( this.checkedReports != value )
				{
					this.checkedReports = value;
					this.RaisePropertyChanged( "CheckedReports" );
				}
			}
		}

		public override bool CanClose
		{
			get { return true; }
		}

		/// <summary>
		/// Text form of the student's visited years. The CurrentStudent setter raises it under this
		/// exact name.
		/// </summary>
		public string CurrensStudentVisitedYears
		{
			get
			{
				if ( this.CurrentStudent == null )
					return string.Empty;

				return this.CurrentStudent.GetVisitedYears().ToString();
			}
		}

		/// <summary>
		/// Only OnGradeChanged sets this, so it follows the Grades list of the current student.
		/// </summary>
		public bool IsAnyGradeFilled
		{
			get { return this.isAnyGradeFilled; }
			private set
			{
				if ( this.isAnyGradeFilled != value )
				{
					this.isAnyGradeFilled = value;
					this.RaisePropertyChanged( "IsAnyGradeFilled" );
				}
			}
		}

		/// <summary>
		/// False without a class or for the all-classes wildcard. Otherwise it is true when
		/// checked-report mode is enabled for the class's year or, while history is shown, for the
		/// history year, so browsing back to an earlier year can switch the mode.
		/// </summary>
		public bool IsCheckedReportMode
		{
			get
			{
				if (this.CurrentSchoolClass == null || this.CurrentSchoolClass == Wildcard.AllSchoolClasses )
					return false;

				return CheckedReportMode.IsEnabled( this.CurrentSchoolClass.ClassYear.Value ) || ( this.ShowHistory && CheckedReportMode.IsEnabled( this.historyYear ) );
			}
		}

		public bool IsGradesBlockVisible
		{
			get
			{
				return true;
			}
		}

		public bool IsHistoryGradesBlockVisible
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Grades is rebuilt per student, so the CurrentStudent setter raises this after each
		/// rebuild.
		/// </summary>
		public bool IsAnyGradeVisible
		{
			get { return this.Grades.Count > 0; }
		}

		/// <summary>
		/// Selecting a judgement points the text module panel at matching modules. Example: for a
		/// student in class year 6, the packet Jahrgang 6 is selected when it exists. Otherwise, if
		/// any Jahrgang packet and a Sonstige packet both exist, Sonstige is selected, and if not,
		/// the packet stays as it is. The category switches to the subject title when the panel has
		/// that category.
		/// </summary>
		public Rating CurrentJudgement
		{
			get { return this.currentJudgement; }
			set
			{
				if ( this.currentJudgement != value )
				{
					this.currentJudgement = value;
					this.RaisePropertyChanged( "CurrentJudgement" );

					if ( this.currentJudgement != null )
					{
						var classYear = this.currentStudent?.SchoolClass?.ClassYear;
						var other = "Sonstige";
						var prefix = "Jahrgang ";
						var text = prefix + classYear;

						if ( classYear != null && this.TextModulePanel.Packets.Contains( text ) )
							this.TextModulePanel.CurrentPacket = text;
						else if ( this.TextModulePanel.Packets.Any( p => p.StartsWith( prefix ) ) && this.TextModulePanel.Packets.Contains( other ) )
							this.TextModulePanel.CurrentPacket = other;

						if ( this.TextModulePanel.Categories.Contains( this.currentJudgement.Subject.Title ) )
							this.TextModulePanel.CurrentCategory = this.currentJudgement.Subject.Title;
					}
				}
			}
		}

		public bool IsHistoryProtected
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Expansion flags for the grade block and the checked-report block. Load restores them and
		/// Save writes them under keys prefixed with the class name.
		/// </summary>
		public bool IsGradeBlockExpanded
		{
			get { return this.isGradeBlockExpanded; }
			set
			{
				if ( this.isGradeBlockExpanded != value )
				{
					this.isGradeBlockExpanded = value;
					this.RaisePropertyChanged( "IsGradeBlockExpanded" );
				}
			}
		}

		public bool IsCheckedReportBlockExpanded
		{
			get { return this.isCheckedReportBlockExpanded; }
			set
			{
				if ( this.isCheckedReportBlockExpanded != value )
				{
					this.isCheckedReportBlockExpanded = value;
					this.RaisePropertyChanged( "IsCheckedReportBlockExpanded" );
				}
			}
		}

		/// <summary>
		/// IsExpand is the default for every block and subject flag that has no saved value.
		/// SetExpandedState toggles it for all of them at once.
		/// </summary>
		public bool IsExpand
		{
			get { return this.isExpand; }
			set
			{
				if ( this.isExpand != value )
				{
					this.isExpand = value;
					this.RaisePropertyChanged( "IsExpand" );
				}
			}
		}

		/// <summary>
		/// Hidden again whenever history is switched off.
		/// </summary>
		public bool IsInfoTooltipVisible
		{
			get { return this.isInfoTooltipVisible; }
			set
			{
				if ( this.isInfoTooltipVisible != value )
				{
					this.isInfoTooltipVisible = value;
					this.RaisePropertyChanged( "IsInfoTooltipVisible" );
				}
			}
		}

		/// <summary>
		/// Turning history on or off changes which ratings the grade and judgement filters admit,
		/// and it can change IsCheckedReportMode. The dependent flags are therefore raised and the
		/// student's lists rebuilt.
		/// </summary>
		public bool ShowHistory
		{
			get { return this.showHistory; }
			set
			{
				if ( this.showHistory != value )
				{
					this.showHistory = value;
					this.RaisePropertyChanged( "ShowHistory" );
					this.RaisePropertyChanged( "IsGradesBlockVisible" );
					this.RaisePropertyChanged( "IsHistoryGradesBlockVisible" );
					this.RaisePropertyChanged( "IsCheckedReportMode" );

					// Revalidate current student
					var currentStudent = this.CurrentStudent;
					// Clearing and restoring the student runs the CurrentStudent setter twice.
					// This saves the student's ratings and rebuilds Grades, Judgements and
					// CheckedReports under the new filter.
					this.CurrentStudent = null;
					this.CurrentStudent = currentStudent;

					if ( !this.showHistory )
						this.IsInfoTooltipVisible = false;
				}
			}
		}

		/// <summary>
		/// The history position as read-only values for the view, raised whenever historyYear or
		/// historyTerm changes.
		/// </summary>
		public int LastYear
		{
			get { return this.historyYear; }
		}

		public int LastTerm
		{
			get { return this.historyTerm; }
		}

		/// <summary>
		/// Plain mean of the visible grade ratings' current values, as
		/// GradeToColorConverter.GetGrade reads them. Ratings with no readable grade are skipped.
		/// Example: 2, 3 and an empty entry give (2 + 3) / 2 = 2.5. Returns 0 when there is no
		/// student or no readable grade.
		/// </summary>
		public decimal CurrentAverage
		{
			get
			{
				if ( this.CurrentStudent != null )
				{
					var count = 0;
					var sum = 0.0m;

					foreach ( var rating in this.CurrentStudent.Ratings )
					{
						if ( rating.Subject.IsGrade.GetValueOrDefault() && rating.IsVisible )
						{
							var gradeValue = GradeToColorConverter.GetGrade( rating.Current );
							if ( gradeValue != null )
							{
								sum += gradeValue.Value;
								count++;
							}
						}
					}

					if ( count > 0 )
						return sum / count;
				}

				return 0.0m;
			}
		}

		/// <summary>
		/// Weighted mean over visible grades that have a readable value and a subject weight above
		/// zero. Other ratings are skipped. Example: grade 2 with weight 2 and grade 4 with weight
		/// 1 give (4 + 4) / 3 ≈ 2.67.
		/// </summary>
		public decimal CurrentWeightedAverage
		{
			get
			{
				if ( this.CurrentStudent != null )
				{
					var sum = 0.0m;
					var weightSum = 0.0m;

					foreach ( var rating in this.CurrentStudent.Ratings )
					{
						if ( rating.Subject.IsGrade.GetValueOrDefault() && rating.IsVisible )
						{
							var gradeValue = GradeToColorConverter.GetGrade( rating.Current );
							var weightValue = rating.Subject.Weight;
							if ( weightValue != null && weightValue > 0.0m && gradeValue != null )
							{
								sum += gradeValue.Value * weightValue.Value;
								weightSum += weightValue.Value;
							}
						}
					}

					if ( weightSum != 0.0m )
						return sum / weightSum;

					// Reached only when weightSum is zero, so this returns 0, as in the no-student
					// case.
					return weightSum;
				}

				return 0.0m;
			}
		}

		/// <summary>
		/// Mean of the history values, with the same rules as CurrentAverage. It still filters on
		/// IsVisible, not IsVisibleInHistory.
		/// </summary>
		public decimal HistoryAverage
		{
			get
			{
				if ( this.CurrentStudent != null )
				{
					var count = 0;
					var sum = 0.0m;

					foreach ( var rating in this.CurrentStudent.Ratings )
					{
						if ( rating.Subject.IsGrade.GetValueOrDefault() && rating.IsVisible )
						{
							var gradeValue = GradeToColorConverter.GetGrade( rating.History );
							if ( gradeValue != null )
							{
								sum += gradeValue.Value;
								count++;
							}
						}
					}

					if ( count > 0 )
						return sum / count;
				}

				return 0.0m;
			}
		}

		/// <summary>
		/// Templates are read from disk once after each Load, which clears both the cache and the
		/// flag. Every call then builds new CheckedReport objects for the current student, sorted
		/// by title.
		/// </summary>
		private IEnumerable<CheckedReport> GetCheckedReports()
		{
			if ( !this.checkedReportTemplatesLoaded )
			{
				this.checkedReportTemplates.AddRange( this.GetCheckedReportTemplates() );
				this.checkedReportTemplatesLoaded = true;
			}

			return this.checkedReportTemplates.Select( t => new CheckedReport( this.CurrentStudent, t ) ).OrderBy( t => t.Title ).ToArray();
		}

		#endregion

		#region Commands

		/// <summary>
		/// Commands are created on first access and cached in their fields. The third argument is
		/// the caption passed to RelayCommand.
		/// </summary>
		public ICommand CallInvalidationCommand
		{
			get
			{
				return this.callInvalidationCommand ?? ( this.callInvalidationCommand = new RelayCommand(
					this.CallInvalidation, this.CanCallInvalidation,
					"Entwertung" ) );
			}
		}

		public ICommand CallPresetTextCommand
		{
			get
			{
				return this.callPresetTextCommand ?? ( this.callPresetTextCommand = new RelayCommand(
					this.CallPresetText, this.CanCallPresetText,
					"Textvorgabe" ) );
			}
		}

		public ICommand CallActionsCommand
		{
			// Uses the base class's CreateOrGetCommand, which takes a name, instead of a private
			// field.
			get { return this.CreateOrGetCommand( this.CallActions, this.CanCallActions, "CallActionsCommand" ); }
		}

		/// <summary>
		/// CanExecute depends on the student's index, so the CurrentStudent setter calls
		/// RaiseCanExecuteChanged on both navigation commands.
		/// </summary>
		public ICommand GotoPreviousStudentCommand
		{
			get
			{
				return this.gotoPreviousStudentCommand ?? ( this.gotoPreviousStudentCommand = new RelayCommand(
					this.GotoPreviousStudent, this.CanGotoPreviousStudent ) );
			}
		}
        
		public ICommand GotoNextStudentCommand
		{
			get
			{
				return this.gotoNextStudentCommand ?? ( this.gotoNextStudentCommand = new RelayCommand(
					this.GotoNextStudent, this.CanGotoNextStudent ) );
			}
		}
        
		/// <summary>
		/// Expects a two-element list holding the Rating and its TextBox.
		/// CanCallTextModuleInsertion checks the length.
		/// </summary>
		public ICommand CallTextModuleInsertionCommand
		{
			get
			{
				return this.callTextModuleInsertionCommand ?? ( this.callTextModuleInsertionCommand = new RelayCommand(
					this.CallTextModuleInsertion, CanCallTextModuleInsertion,
					"Textbausteine einfügen" ) );
			}
		}

		/// <summary>
		/// Takes the same two-element list. CanClearRating also requires a Rating with non-empty
		/// text at index 0.
		/// </summary>
		public ICommand ClearRatingCommand
		{
			get
			{
				return this.clearRatingCommand ?? ( this.clearRatingCommand = new RelayCommand(
					ClearRating, CanClearRating ) );
			}
		}

		public ICommand SetCurrentJudgementCommand
		{
			get
			{
				return this.setCurrentJudgementCommand ?? ( this.setCurrentJudgementCommand = new RelayCommand(
					this.SetCurrentJudgement ) );
			}
		}

		public ICommand SetExpandedStateCommand
		{
			get
			{
				return this.setExpandedStateCommand ?? ( this.setExpandedStateCommand = new RelayCommand(
					this.SetExpandedState ) );
			}
		}

		public ICommand OpenAbsenceViewCommand
		{
			get
			{
				return this.openAbsenceViewCommand ?? ( this.openAbsenceViewCommand = new RelayCommand(
					this.OpenAbsenceView, null, "Fehlzeiten" ) );
			}
		}

		/// <summary>
		/// Available while history is shown, to turn it off, or when an earlier term exists, to
		/// turn it on.
		/// </summary>
		public ICommand SetHistoryVisibilityCommand
		{
			get
			{
				return this.setHistoryVisibilityCommand ?? ( this.setHistoryVisibilityCommand = new RelayCommand(
					this.SetHistoryVisibility, p => this.ShowHistory || this.CanGotoPreviousHistoryTerm( p ) ) );
			}
		}

		public ICommand GotoPreviousHistoryTermCommand
		{
			get
			{
				return this.gotoPreviousHistoryTermCommand ?? ( this.gotoPreviousHistoryTermCommand = new RelayCommand(
					this.GotoPreviousHistoryTerm, this.CanGotoPreviousHistoryTerm ) );
			}
		}

		public ICommand GotoNextHistoryTermCommand
		{
			get
			{
				return this.gotoNextHistoryTermCommand ?? ( this.gotoNextHistoryTermCommand = new RelayCommand(
					this.GotoNextHistoryTerm, this.CanGotoNextHistoryTerm ) );
			}
		}

		public ICommand ShowPrepressCommand
		{
			get
			{
				return this.showPrepressCommand ?? ( this.showPrepressCommand = new RelayCommand(
					this.ShowPrepress ) );
			}
		}

		public ICommand ShowReportPreviewCommand
		{
			get
			{
				return this.showReportPreviewCommand ?? ( this.showReportPreviewCommand = new RelayCommand(
					this.ShowReportPreview ) );
			}
		}

		public ICommand OpenArchiveCommand
		{
			get
			{
				return this.openArchiveCommand ?? ( this.openArchiveCommand = new RelayCommand( this.OpenArchive ) );
			}
		}

		public ICommand SearchCommand
		{
			get
			{
				return this.searchCommand ?? ( this.searchCommand = new RelayCommand(
					this.Search, null, "Suchen" ) );
			}
		}

		public ICommand RoundCommand
		{
			get
			{
				return this.roundCommand ?? ( this.roundCommand = new RelayCommand(
					this.Round, this.CanRound, "Noten runden" ) );
			}
		}

		/// <summary>
		/// Asks for confirmation, then rounds the current class's ratings behind a wait dialog.
		/// </summary>
		private void Round( object parameter )
		{
			if ( !Dialog.ShowQuestion( "Möchten Sie die Noten runden?", "Die Noten werden für die gewählte Klasse und das aktuelle Halbjahr auf ganze Zahlen gerundet.", "Noten runden", "Abbrechen" ) )
				return;

			using ( new WaitDialog( "Die Noten werden gerundet...", null, true ) )
			{
				ReportCardViewModel.RoundGrades( this.CurrentSchoolClass );
			}
		}

		private bool CanRound( object parameter )
		{
			return this.CurrentSchoolClass != null;
		}

		/// <summary>
		/// Rounds every rating of the class's students whose Current text parses as a number,
		/// regardless of subject type. Only a decimal point is allowed, in the current culture, so
		/// signs, spaces or other text fail to parse and stay untouched. Example with a
		/// comma-decimal culture: 2,5 becomes 3 and 2,4 becomes 2. Each parsed rating is saved,
		/// also when its value was already whole.
		/// </summary>
		public static void RoundGrades( SchoolClass schoolClass )
		{
			foreach ( var student in Student.Repository.Where( s => s.SchoolClass == schoolClass ) )
			{
				foreach ( var rating in Rating.Repository.Where( r => r.Student == student ) )
				{
					var currentValue = rating.Current;
					if ( !string.IsNullOrWhiteSpace( currentValue ) && decimal.TryParse( currentValue, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture, out var value ) )
					{
						value = Math.Round( value, MidpointRounding.AwayFromZero );
						rating.Current = value.ToString( "F0" );
						rating.Save();
					}
				}
			}
		}

		/// <summary>
		/// Steps one term back: term 1 goes to term 2 of the previous year, and term 2 goes to term
		/// 1. Example: 5/1 becomes 4/2. Unlike SetHistoryToCurrent, this applies the new position
		/// to the ratings of every listed student, then re-selects the current student to rebuild
		/// the lists.
		/// </summary>
		private void GotoPreviousHistoryTerm( object parameter )
		{
			if ( this.historyTerm == 1 )
			{
				this.historyTerm = 2;
				this.historyYear--;
			}
			else
				this.historyTerm = 1;

			foreach ( var student in Students )
			{
				foreach ( var rating in student.Ratings )
				{
					rating.SetHistory( this.historyYear, this.historyTerm );
				}
			}

			var currentStudent = this.CurrentStudent;
			this.CurrentStudent = null;
			this.CurrentStudent = currentStudent;

			this.RaisePropertyChanged( "LastYear" );
			this.RaisePropertyChanged( "LastTerm" );
			this.RaisePropertyChanged( "AbsenceHistory" );
			this.RaisePropertyChanged( "AbsenceWithoutExcuseHistory" );
			this.RaisePropertyChanged( "IsGradesBlockVisible" );
			this.RaisePropertyChanged( "IsHistoryGradesBlockVisible" );
			this.RaisePropertyChanged( "IsCheckedReportMode" );
		}

		/// <summary>
		/// No student means no history. From term 2 a step back stays in the same year. From term 1
		/// it needs a year above 0, so 0/1 is the earliest position.
		/// </summary>
		private bool CanGotoPreviousHistoryTerm( object parameter )
		{
			if ( this.CurrentStudent == null )
				return false;

			if ( this.historyTerm == 2 )
				return true;

			return this.historyYear > 0;
		}

		/// <summary>
		/// Steps one term forward: term 1 goes to term 2, and term 2 goes to term 1 of the next
		/// year. The same refresh as the backward step follows.
		/// </summary>
		private void GotoNextHistoryTerm( object parameter )
		{
			if ( this.historyTerm == 1 )
				this.historyTerm = 2;
			else
			{
				this.historyTerm = 1;
				this.historyYear++;
			}

			foreach ( var student in Students )
			{
				foreach ( var rating in student.Ratings )
				{
					rating.SetHistory( this.historyYear, this.historyTerm );
				}
			}

			var currentStudent = this.CurrentStudent;
			this.CurrentStudent = null;
			this.CurrentStudent = currentStudent;

			this.RaisePropertyChanged( "LastYear" );
			this.RaisePropertyChanged( "LastTerm" );
			this.RaisePropertyChanged( "AbsenceHistory" );
			this.RaisePropertyChanged( "AbsenceWithoutExcuseHistory" );
			this.RaisePropertyChanged( "IsGradesBlockVisible" );
			this.RaisePropertyChanged( "IsHistoryGradesBlockVisible" );
			this.RaisePropertyChanged( "IsCheckedReportMode" );
		}

		/// <summary>
		/// Compares years only. History year 4 in a year-5 class can move on (4/2 to 5/1), but at
		/// year 5 it stops, even from term 1.
		/// </summary>
		private bool CanGotoNextHistoryTerm( object parameter )
		{
			if ( this.CurrentStudent == null )
				return false;

			return this.historyYear < this.CurrentStudent.SchoolClass.ClassYear;
		}

		/// <summary>
		/// A string parameter equal to bool.TrueString turns history on, and anything else turns it
		/// off. When turning on with no next term available, the history year no longer being below
		/// the class year, history steps back one term. Otherwise it resets to the current term.
		/// The ShowHistory setter then rebuilds the lists.
		/// </summary>
		private void SetHistoryVisibility( object parameter )
		{
			var enable = ( parameter is string ) && ( parameter as string ) == bool.TrueString;
			if ( enable && !this.CanGotoNextHistoryTerm( parameter ) )
				this.GotoPreviousHistoryTerm( parameter );
			else
				this.SetHistoryToCurrent();

			this.ShowHistory = enable;
		}

        #endregion

		#region Methods

		/// <summary>
		/// Resets the workspace from the repositories and settings. IsLoading keeps the selection
		/// setters from saving while the class and student are reassigned, and it is cleared at the
		/// end only when IsLoaded is already set. Always returns true.
		/// </summary>
		public bool Load()
		{
		    this.IsLoading = true;


            // The registration status later decides whether printouts and previews get the demo
            // watermark.
            this.isRegistred = Registration.VerifyReportModule();

		    this.TextModulePanel.Load();
            // Clearing the cache and the flag makes the next GetCheckedReports read the template
            // folder again.
            this.checkedReportTemplates.Clear();
		    this.checkedReportTemplatesLoaded = false;

			// Clearing the class first makes the assignment below count as a change even when the
			// same class is chosen again, so its student list is rebuilt.
			this.CurrentSchoolClass = null;
			this.CurrentCheckedReport = null;
			
		    this.schoolClasses.Clear();
		    this.schoolClasses = null;
		    this.SchoolClasses = null;
  		    // Classes are rebuilt sorted and without inactive ones. The wrapper is replaced, so
  		    // one property notification updates the bindings.
  		    this.schoolClasses = new ObservableCollection<SchoolClass>(SchoolClass.Repository.Sort().Where(c => !c.IsInactive));
            this.SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(this.schoolClasses);
		    this.RaisePropertyChanged("SchoolClasses");

            var currentStudent = Active.Student;
		    // The active student is kept only when an active class exists and the student belongs
		    // to it.
		    if (Active.SchoolClass == null || ( currentStudent != null && currentStudent.SchoolClass != Active.SchoolClass ))
		        currentStudent = null;

		    // Without an active class, the SecondOrFirstOrDefault extension picks from the class
		    // list.
		    this.CurrentSchoolClass = Active.SchoolClass ?? this.SchoolClasses.SecondOrFirstOrDefault();
		    // Reads the field that the class setter has just filled, repeating the student choice
		    // with the stricter rule computed above.
		    this.CurrentStudent = currentStudent ?? this.students.FirstOrDefault();
		    // History starts switched off after each load.
		    this.ShowHistory = false;

		    this.UseRepordCardAbbreviations = ( (bool?) Setting.Get( "UseRepordCardAbbreviations" ) ).GetValueOrDefault();
		    // IsExpand is read first because the subject and block flags below fall back to it
		    // when no value is saved. Example: a subject named Mathe uses the key
		    // ReportCardViewModel.Subjects.Mathe.IsExpanded.
		    this.IsExpand = (bool?) AppConfig.GetValue( this.GetType().Name + ".IsExpand" ) ?? false;
		    foreach (var subject in Jalbebex.Ttg.BusinessLogicLayer.Models.Subject.Repository)
                subject.IsExpanded = (bool?) AppConfig.GetValue( string.Format("{0}.Subjects.{1}.IsExpanded", this.GetType().Name, subject.Name ) ) ?? this.IsExpand;
            this.IsGradeBlockExpanded = (bool?) AppConfig.GetValue( string.Format("{0}.GradeBlock.IsExpanded", this.GetType().Name) ) ?? this.IsExpand;
            this.IsCheckedReportBlockExpanded = (bool?) AppConfig.GetValue( string.Format("{0}.CheckedReportBlock.IsExpanded", this.GetType().Name) ) ?? this.IsExpand;

			// Restores the last selected judgement by the Id that Save stores. A stored Id with no
			// matching rating is ignored.
			if ( AppConfig.GetValue( "ReportCardViewModel.LastRatingId" ) is Guid lastRatingId )
			{
				var lastLastRating = Rating.Repository.FirstOrDefault( r => r.Id == lastRatingId );
				if ( lastLastRating != null )
					this.CurrentJudgement = lastLastRating;
			}

            // Limits for CurrentTendency. A missing setting falls back to 3.00 and 2.00.
            this.intermediateSchoolLimit = (decimal?) Setting.Get( "IntermediateSchoolLimit" ) ?? 3.00m;
            this.grammarSchoolLimit = (decimal?) Setting.Get( "GrammarSchoolLimit" ) ?? 2.00m;
            this.RaisePropertyChanged( "CheckMarkSubtitleFontFamily" );

			if ( this.IsLoaded )
			    this.IsLoading = false;
			
			return true;
		}

        /// <summary>
        /// While true, the CurrentStudent and CurrentCheckedReport setters don't save the outgoing
        /// selection.
        /// </summary>
        public bool IsLoading { get; set; }

        public bool IsLoaded { get; set; }

        public bool UseRepordCardAbbreviations
        {
            get { return this.useRepordCardAbbreviations; }
            set
            {
                if (this.useRepordCardAbbreviations != value)
                {
                    this.useRepordCardAbbreviations = value;
                    this.RaisePropertyChanged("UseRepordCardAbbreviations");
                }
            }
        }

		/// <summary>
		/// True when no sentence of the current report is all-empty. A report with no sentences
		/// also gives true, and no report gives false.
		/// </summary>
		public bool IsAnyCheckMarkFilled
		{
			get
			{
				if ( this.CurrentCheckedReport != null )
					return this.CurrentCheckedReport.Sentences.All( s => !s.IsAllEmpty );

				return false;
			}
		}

		/// <summary>
		/// Persists ratings, expansion flags, ShowHistory, IsExpand and the selected judgement's
		/// Id, then a changed checked report. Returns false if that report fails to save, and in
		/// that case the text module panel isn't saved.
		/// </summary>
		public bool Save()
		{
			this.SaveRatings();

			AppConfig.SetValue( string.Format("{0}.GradeBlock.IsExpanded", this.GetType().Name), this.IsGradeBlockExpanded );
			AppConfig.SetValue( string.Format("{0}.CheckedReportBlock.IsExpanded", this.GetType().Name), this.IsCheckedReportBlockExpanded );
			foreach ( var subject in Jalbebex.Ttg.BusinessLogicLayer.Models.Subject.Repository )
                AppConfig.SetValue( string.Format("{0}.Subjects.{1}.IsExpanded", this.GetType().Name, subject.Name), subject.IsExpanded );
            AppConfig.SetValue( this.GetType().Name + ".ShowHistory", this.ShowHistory );
            AppConfig.SetValue( this.GetType().Name + ".IsExpand", this.IsExpand );
			if ( this.CurrentJudgement != null )
				AppConfig.SetValue( "ReportCardViewModel.LastRatingId", this.CurrentJudgement.Id );

			if ( this.IsCheckedReportMode && this.CurrentCheckedReport != null && this.CurrentCheckedReport.HasChanged )
			{
				if ( !this.CurrentCheckedReport.Save() )
					return false;
			}

			this.TextModulePanel.Save();
			return true;
		}

		/// <summary>
		/// Writes only the ratings that report HasChanged, then the student itself if it changed.
		/// Does nothing without a student.
		/// </summary>
		private void SaveRatings()
		{
			if ( this.CurrentStudent != null )
			{
				foreach ( var rating in this.CurrentStudent.Ratings )
				{
					if ( rating.HasChanged )
						rating.Save();
				}
			}

			if ( this.CurrentStudent != null && this.CurrentStudent.HasChanged )
				this.CurrentStudent.Save();
		}

		/// <summary>
		/// Every .repx file in the dynamic checked-report template folder becomes a template. Files
		/// whose Load returns false are dropped, and the rest are ordered by file name.
		/// </summary>
		public IEnumerable<CheckedReportTemplate> GetCheckedReportTemplates()
		{
			return DiskProxy.GetFiles( Folder.DynamicCheckedReportTemplates, "*.repx" ).Select( file => new CheckedReportTemplate( file ) ).Where( template => template.Load() ).OrderBy( t => Path.GetFileName( t.Path ) ).ToArray();
		}

		private void CallInvalidation( object parameter )
		{
		}

		private bool CanCallInvalidation( object parameter )
		{
			return this.CurrentSchoolClass != null;
		}

		/// <summary>
		/// Opens the text preset dialog modally, preset to the selected judgement's subject when
		/// there is one.
		/// </summary>
		private void CallPresetText( object parameter )
		{
			var viewModel = new TextPresettingViewModel();
			if ( this.CurrentJudgement != null )
				viewModel.CurrentSubject = this.CurrentJudgement.Subject;
			var view = new TextPresettingView();

			var childWindow = new ChildWindow( viewModel, view, "Schließen", null );
			childWindow.ShowModal();
		}

		private bool CanCallPresetText( object parameter )
		{
			return this.CurrentSchoolClass != null;
		}

		/// <summary>
		/// Runs a bulk action chosen in a dialog: clearing values, or copying last term's or last
		/// year's values into the current ratings. It applies to grades, judgements or both, for
		/// one class or for all. After a confirmation the work runs on a background task with a
		/// progress bar, and the connection opened here is closed in the finally block.
		/// </summary>
		private async void CallActions( object parameter )
		{
			var viewModel = new ActionsViewModel();
			var view = new ActionsView();

			if ( !await ChildDialog.ShowModalAsync( viewModel, view, "Ausführen", "Abbrechen" ) )
				return;

			// Later checks overwrite earlier ones, so when several flags are set the title follows
			// the last one checked: last year, then last term, then clearing.
			string title = null;
			if ( viewModel.IsEmptyDataSelected )
				title = "Eingetragene Daten entfernen";
			if ( viewModel.IsLastTermDataSelected )
				title = "Daten aus dem letzten Halbjahr übernehmen";
			if ( viewModel.IsLastYearDataSelected )
				title = "Daten aus dem letzten Schuljahr übernehmen";
			string objects = null;
			if ( viewModel.IsGradesSelected && viewModel.IsJudgementsSelected )
				objects = "Noten und Beurteilungen";
			else
			{
				if ( viewModel.IsGradesSelected )
					objects = "Noten";
				if ( viewModel.IsJudgementsSelected )
					objects = "Beurteilungen";
			}
			var content = $"Die Aktion wird für alle {objects} durchgeführt";

			if ( Dialog.ShowProtection( title, content, "Ausführen", "Nicht ausführen" ) != DialogResult.Positive )
				return;

			try
			{
				Student[] selectedStudents;
				if ( viewModel.SelectedSchoolClass == Wildcard.AllSchoolClasses )
					selectedStudents = Student.Repository.ToArray();
				else
					selectedStudents = Student.Repository.Where( s => s.SchoolClass == viewModel.SelectedSchoolClass ).ToArray();

				// Progress counts every rating, including those skipped for not matching the
				// chosen kind, so the bar ends at total.
				int total = selectedStudents.Sum( s => s.Ratings.Count() );
				DataAccessManager.Provider.OpenConnection( true );
				MainWindow.BeginProgress( "Die Aktion wird durchgeführt...", total );

				await Task.Run( () =>
								{
									var i = 0;
									foreach ( var student in selectedStudents )
									{
										foreach ( var rating in student.Ratings )
										{
											// Skips grades when grades weren't chosen, and
											// judgements when judgements weren't. A subject with
											// IsGrade null is neither, so it is processed.
											if ( ( rating.Subject.IsGrade.GetValueOrDefault() && !viewModel.IsGradesSelected ) || ( rating.Subject.IsGrade == false && !viewModel.IsJudgementsSelected ) )
											{
												i++;
												// Each callback gets its own copy, because i keeps
												// changing while the queued dispatcher calls wait.
												var j = i;
												MainWindow.Instance.Dispatcher.BeginInvoke( new Action( () => MainWindow.SetProgressValue( j ) ), DispatcherPriority.Render );
												continue;
											}

											// Clearing runs before copying, so when both are
											// chosen a copied value wins wherever one exists.
											if ( viewModel.IsEmptyDataSelected )
												rating.Current = string.Empty;
											if ( viewModel.IsLastTermDataSelected || viewModel.IsLastYearDataSelected )
											{
												// Source term relative to the student's class.
												// Example: a class at 5/1 copies from 4/2 for last
												// term and from 4/1 for last year, and a class at
												// 5/2 copies last term from 5/1. A negative year is
												// skipped, and a blank source leaves the current
												// value.
												var year = student.SchoolClass.GetClassYear();
												var term = student.SchoolClass.GetClassTerm();
												if ( viewModel.IsLastYearDataSelected )
													year--;
												else
												{
													if ( term == 1 )
													{
														year--;
														term = 2;
													}
													else
														term = 1;
												}

												if ( year >= 0 )
												{
													var value = rating.GetValue( year, term );
													if ( !string.IsNullOrWhiteSpace( value ) )
														rating.Current = value;
												}
											}

											// Saved whether or not the value changed.
											rating.Save();
											i++;
											var progress = i;
											MainWindow.Instance.Dispatcher.BeginInvoke( new Action( () => MainWindow.SetProgressValue( progress ) ), DispatcherPriority.Render );
										}
									}
								} );
			}
			finally
			{
				// Runs even if the task throws, ending the progress display and closing the
				// connection.
				MainWindow.EndProgress();
				DataAccessManager.Provider.CloseConnection();
			}
		}
        
		private bool CanCallActions( object parameter )
		{
			return true;
		}

		/// <summary>
		/// Relies on CanGotoPreviousStudent having confirmed an index above 0. IndexOfReference
		/// matches by reference.
		/// </summary>
		private void GotoPreviousStudent( object parameter )
		{
			var currentStudentIndex = this.Students.IndexOfReference( this.CurrentStudent );
			currentStudentIndex--;
			this.CurrentStudent = this.Students[currentStudentIndex];
		}

		private bool CanGotoPreviousStudent( object parameter )
		{
			var currentStudentIndex = this.Students.IndexOfReference( this.CurrentStudent );
			return currentStudentIndex > 0;
		}

		private void GotoNextStudent( object parameter )
		{
			var currentStudentIndex = this.Students.IndexOfReference( this.CurrentStudent );
			currentStudentIndex++;
			this.CurrentStudent = this.Students[currentStudentIndex];
		}

		/// <summary>
		/// The student must be in the list and not last. An index below 0, for a student not in the
		/// list, disables both directions.
		/// </summary>
		private bool CanGotoNextStudent( object parameter )
		{
			var currentStudentIndex = this.Students.IndexOfReference( this.CurrentStudent );
			return currentStudentIndex >= 0 && currentStudentIndex < this.Students.Count - 1;
		}

		/// <summary>
		/// The dialog opens at the caret position. After OK, the chosen module is inserted into the
		/// TextBox for the rating's student.
		/// </summary>
		private void CallTextModuleInsertion( object parameter )
		{
			var values = (System.Collections.Generic.IList<object>) parameter;
			var rating = (Rating) values[ 0 ];
			var textBox = (TextBox) values[ 1 ];

			var viewModel = new TextModuleSelectionViewModel( rating, textBox.CaretIndex );
			var view = new TextModuleSelectionView();

			var action = new Action<bool?>( result =>
			{
				if ( result == true )
				{
					var textModule = viewModel.CurrentTextModule;
					if ( textModule != null )
					{
						textModule.InsertIntoTextBox( textBox, rating.Student );

						// A module is recorded as recently used only when every colour flag and
						// the favourite flag compare equal to false.
						if ( textModule.IsYellow == false && textModule.IsGreen == false && textModule.IsBlue == false && textModule.IsViolet == false && textModule.IsRed == false && textModule.IsFavorite == false )
							RecentlyUsed.AddTextModule( textModule );
					}
				}
			} );

			var childWindow = new ChildWindow( viewModel, view, "Einfügen", Jalbebex.Ttg.Text.Resources.Strings.Cancel, action );
			childWindow.ShowModal();
		}

		/// <summary>
		/// Moves the history position to the current student's class year and term, and applies it
		/// to that student's ratings only. CurrentStudent must be set, because its class is read
		/// without a check.
		/// </summary>
		private void SetHistoryToCurrent()
		{
			var year = this.CurrentStudent.SchoolClass.GetClassYear();
			var term = this.CurrentStudent.SchoolClass.GetClassTerm();
			foreach ( var rating in this.CurrentStudent.Ratings )
			{
				rating.SetHistory( year, term );
			}

			this.historyYear = year;
			this.historyTerm = term;
			this.RaisePropertyChanged( "LastYear" );
			this.RaisePropertyChanged( "LastTerm" );
		}

		/// <summary>
		/// Only the shape is checked: a list of exactly two items.
		/// </summary>
		private static bool CanCallTextModuleInsertion( object parameter )
		{
			return parameter is System.Collections.Generic.IList<object> && ( (System.Collections.Generic.IList<object>) parameter ).Count == 2;
		}

		/// <summary>
		/// Clears the TextBox at index 1. The rating itself is not touched here.
		/// </summary>
		private static void ClearRating( object parameter )
		{
			var values = (System.Collections.Generic.IList<object>) parameter;
			var textBox = (TextBox) values[ 1 ];
			textBox.Clear();
		}

		private static bool CanClearRating( object parameter )
		{
			// A null Current counts as clearable, since only string.Empty is rejected.
			return parameter is System.Collections.Generic.IList<object> && ( (System.Collections.Generic.IList<object>) parameter ).Count == 2 && ( (System.Collections.Generic.IList<object>) parameter )[ 0 ] is Rating && ( (Rating) ( (System.Collections.Generic.IList<object>) parameter )[ 0 ] ).Current != string.Empty;
		}

		/// <summary>
		/// Ignores anything that isn't a Rating.
		/// </summary>
		private void SetCurrentJudgement( object parameter )
		{
			if ( !( parameter is Rating ) )
				return;

			this.CurrentJudgement = (Rating) parameter;
		}

		/// <summary>
		/// Flips IsExpand and copies it to both blocks and to the subjects of the listed
		/// judgements. Subjects not in Judgements keep their flag.
		/// </summary>
		private void SetExpandedState( object parameter )
		{
            var currentJudgement = this.CurrentJudgement;

		    this.IsExpand = !this.IsExpand;
            this.IsGradeBlockExpanded = this.IsExpand;
            this.IsCheckedReportBlockExpanded = this.IsExpand;
            
            foreach (var judgement in this.Judgements)
                judgement.Subject.IsExpanded = this.IsExpand;

            this.CurrentJudgement = currentJudgement;
		}

		/// <summary>
		/// Handles any property change of a grade rating, and the direct call after a list rebuild.
		/// The event arguments are ignored, so null is allowed.
		/// </summary>
		private void OnGradeChanged( object sender, PropertyChangedEventArgs e )
		{
			this.IsAnyGradeFilled = this.Grades.Any( g => !string.IsNullOrEmpty( g.Current ) );
			this.RaisePropertyChanged( "CurrentAverage" );
			this.RaisePropertyChanged( "CurrentWeightedAverage" );
			this.RaisePropertyChanged( "HistoryAverage" );
			this.RaisePropertyChanged( "CurrentTendency" );
		}

		/// <summary>
		/// Swaps this workspace for the absence view and switches back when that view asks to
		/// close.
		/// </summary>
		private void OpenAbsenceView( object parameter )
		{
			var viewModel = new StudentGradesViewModel( "Fehlzeiten" );
			viewModel.RequestClose += ( s, e ) => this.SwitchWorkspace( this );

			this.SwitchWorkspace( viewModel );
		}

		/// <summary>
		/// Saves and closes the active workspace if it is persistent, then opens the student search
		/// for the current class. After the dialog closes, whatever the result, it reloads that
		/// workspace and shows it again.
		/// </summary>
		private void Search( object parameter )
		{
			IPersistent parentWorkspaceViewModel = mainWindowViewModel.ActiveWorkspaceViewModel as IPersistent;

			if ( parentWorkspaceViewModel != null )
			{
				parentWorkspaceViewModel.Save();
				mainWindowViewModel.ActiveWorkspaceViewModel.Close();
			}

			var viewModel = new StudentSearchViewModel( this.CurrentSchoolClass );
			var view = new SearchView();

			var action = new Action<bool?>( async ( result ) =>
										{
											if ( parentWorkspaceViewModel != null )
											{
												parentWorkspaceViewModel.Load();
                                                await mainWindowViewModel.ShowWorkspaceAsync( (WorkspaceViewModel) parentWorkspaceViewModel );
											}
										} );

			var childWindow = new ChildWindow( viewModel, view, Jalbebex.Ttg.Text.Resources.Strings.Close, null, action );
			childWindow.ShowModal();
		}

		/// <summary>
		/// The parameter is either a PrepressViewModel, when the dialog is reopened after a
		/// preview, or a string, where bool.TrueString asks for history printing. History printing
		/// in term 1 first requires the class to be promoted. When history isn't shown yet, it only
		/// switches history on and returns, so the command has to be run again.
		/// </summary>
		private void ShowPrepress( object parameter )
		{
			var viewModel = parameter as PrepressViewModel;
			if ( viewModel == null )
			{
				var isHistoryMode = ( parameter is string && ( parameter as string ) == bool.TrueString );

				// The class has to be promoted before an old report can be printed
				if ( isHistoryMode && Jalbebex.Ttg.Framework.SchoolTimestamp.Current.Term == 1 )
				{
					// With no class, the lifted comparison against null is false, so the promotion
					// check is skipped.
					var value = this.CurrentSchoolClass?.LastPromotion;
					if ( value < Jalbebex.Ttg.Framework.SchoolTimestamp.Current.Timestamp )
					{
						Dialog.ShowInfo( $"Die Klasse \"{this.CurrentSchoolClass}\" muss zuerst versetzt werden", "Bevor Sie ein altes Zeugnis drucken können, muss die Klasse versetzt werden.\nNach dem Schließen dieses Fensters wird automatisch die Versetzung aufgerufen.", "Ok" );
						// Saves before the promotion dialog so that Load in the callback starts
						// from stored data.
						this.Save();
						var callback = new Action<bool?>( ( bool? p ) =>
						{
							this.Load();
						} );
						Promotion.ShowDialogAsync( true, callback );
						return;
					}
				}

				// Save entered data for correct statistics calculation, which is done inside the prepress dialog
				if ( this.CurrentCheckedReport != null && this.CurrentCheckedReport.HasChanged )
					this.CurrentCheckedReport.Save();

				if ( isHistoryMode && !this.ShowHistory )
				{
					this.SetHistoryVisibility( bool.TrueString );
					return;
				}

				// The report kind follows IsCheckedReportMode, and the current student is
				// preselected in the dialog.
				viewModel = new PrepressViewModel( isHistoryMode, this.IsCheckedReportMode ? "CheckedReports" : "Reports" );
				viewModel.Load();
				var selectedStudent = viewModel.StudentSelection.Students.FirstOrDefault( s => s.Object == this.CurrentStudent );
				if ( selectedStudent != null )
				    selectedStudent.IsSelected = true;
			}

			var view = new PrepressView();

			var action = new Action<bool?>( result =>
			{
				// The dialog settings are saved whether or not it was confirmed.
				viewModel.Save();

				if ( result == true )
				{
					// The callback reopens this dialog with the same view model through the
					// dispatcher, so the user's choices survive a preview. The current checked
					// report's template is passed in for the check-mark texts.
					CreateMergedReport( viewModel, this.IsCheckedReportMode, this.isRegistred, new Action<PrepressViewModel>( ( p ) => MainWindow.Instance.Dispatcher.BeginInvoke( new Action( () => this.ShowPrepress( p ) ) ) ), false, null, this.CurrentCheckedReport?.Template );
				}
			} );

			var childWindow = new ChildWindow( viewModel, view, "Druckvorschau", Jalbebex.Ttg.Text.Resources.Strings.Close, action );
			childWindow.ShowModal();
		}

		/// <summary>
		/// Builds the reports on a PrimaryJob. getCount supplies the progress total and records the
		/// current printer. The action renders each selected student's report and then prints,
		/// exports or collects its pages. The finish callback restores the recorded printer. In
		/// preview mode the pages go into one A4 report measured in tenths of a millimetre, which
		/// is shown at the end.
		/// </summary>
		public static void CreateMergedReport( PrepressViewModel prepressViewModel, bool isCheckedReportMode, bool isRegistred, Action<PrepressViewModel> afterPreview, bool isHtmlMode, Action<string> afterHtmlExport, CheckedReportTemplate checkedReportTemplate )
		{
			var mergedReport = new XtraReport() { PaperKind = PaperKind.A4, ReportUnit = ReportUnit.TenthsOfAMillimeter };

			var selectedStudents = prepressViewModel.StudentSelection.Students.Where( s => s.IsSelected ).Select( s => s.Object ).ToList();
			string defaultPrinterName = null;
			var getCount = new Func<int>( () =>
			                              {
				                              defaultPrinterName = Printer.GetCurrentPrinter();
				                              return selectedStudents.Count;
			                              } );
			var action = new Func<bool>( () =>
										 {
											 int i = 0;
											 // The archive options default to on when never
											 // configured. HTML mode turns off archiving and
											 // direct printing, on the passed view model itself.
											 var archiveEnabled = (bool?) AppConfig.GetValue( "Preview.Archive.IsEnabled" ) ?? true;
											 var archivePdf = (bool?) AppConfig.GetValue( "Preview.Archive.IsPdf" ) ?? true;
											 var archiveRtf = (bool?) AppConfig.GetValue( "Preview.Archive.IsRtf" ) ?? true;
											 if ( isHtmlMode )
											 {
												 archiveEnabled = false;
												 prepressViewModel.IsDirectPrintEnabled = false;
											 }

											 string selectedPrinterName = null;
											 var choosePrinterViewModel = new ChoosePrinterViewModel();
											 var choosePrinterView = new ChoosePrinterView();
											 // Direct printing needs an installed printer and a
											 // confirmed printer choice. If either fails, the job
											 // ends with false before any report is built.
											 if ( prepressViewModel.IsDirectPrintEnabled )
											 {
												 if ( !PrepressViewModel.HasPrinterInstalled() )
													 return false;

												 if ( Dialog.Show( choosePrinterViewModel, choosePrinterView, "Drucken", "Abbrechen", true ) == DialogResult.Positive )
												 {
													 selectedPrinterName = choosePrinterViewModel.SelectedPrinterName;
													 // Switches the system's current printer when another
													 // one was picked. progressFinishedCallback switches
													 // it back.
													 if ( selectedPrinterName != defaultPrinterName )
														 Printer.SetCurrentPrinter( selectedPrinterName, true );
												 }
												 else
													 return false;
											 }

											 var printingOptionsViewModel = new PrintingOptionsViewModel();
											 printingOptionsViewModel.Load();

											 foreach ( var student in selectedStudents )
											 {
												 string message = prepressViewModel.IsDirectPrintEnabled ? "Das Dokument für {0}, {1} wird gedruckt..." : "Das Dokument für {0}, {1} wird erstellt...";
												 // UI updates are marshalled to the main window's
												 // dispatcher.
												 MainWindow.Instance.Dispatcher.Invoke( () => MainWindow.SetProgressTitle( string.Format( message, student.LastName, student.FirstName ) ) );

												 var xpressReport = LoadReport( prepressViewModel, student, false, isCheckedReportMode );

												 // Fill checked report check marks
												 if ( isCheckedReportMode )
												 {
													 // Integer division splits the variant into a group
													 // and a sub-variant. Example: 11 gives group 1 with
													 // sub-variant 1, 12 gives group 1 without it, and 21
													 // skips TransformCheckedReport. Placeholders are
													 // filled in every checked-report case.
													 var variant = CheckedReportMode.GetVariant( prepressViewModel.SelectedDetailTemplate.Path );
													 var variantGroup = variant / 10;
													 if ( variantGroup == 1 )
														 TransformCheckedReport( xpressReport.underlyingReport, checkedReportTemplate, variant % 10 == 1 ? true : false, student );

													 FillPlaceholders( xpressReport.underlyingReport, checkedReportTemplate, student );
												 }

												 // Hide origin controls unless all first language ratings are filled
												 var topControls = xpressReport.GetOriginControls();
												 // All is true on an empty set, so a student without
												 // such subjects keeps the origin controls.
												 if ( !student.Ratings.Where( r => r.Subject.Title.Contains( "Erstsprache" ) ).All( r => !string.IsNullOrWhiteSpace( r.Current ) ) )
												 {
													 foreach ( var control in topControls )
														 control.Visible = false;
												 }

												 // Create a list of all movable controls
												 var movableControls = xpressReport.GetMovableControls();
												 var footerMovableControls = xpressReport.GetMovableControlsInFooter();
												 // Remove crosswise panels when exporting to html because they break the tables too
												 if ( isHtmlMode )
												 {
													 foreach ( var p in xpressReport.GetPanels() )
														 xpressReport.RemoveControl( p );
												 }
												 // Format judgements accordingly
												 foreach ( var control in movableControls.Union( footerMovableControls ) )
												 {
													 // KeepTogether is on when whole-page use or
													 // per-subject page breaks are chosen. Alignment is
													 // top-left for left alignment and justified
													 // otherwise, and a relative font size of 0 leaves
													 // the fonts alone.
													 control.KeepTogether = prepressViewModel.IsUseWholePageEnabled || prepressViewModel.IsPageBreakEnabled;
													 control.TextAlignment = printingOptionsViewModel.MemoTextAlignment == System.Windows.TextAlignment.Left ? TextAlignment.TopLeft : TextAlignment.TopJustify;
													 if ( printingOptionsViewModel.RelativeJudgementFontSize != 0 )
														 XpressReport.ChangeControlFontSize( control, printingOptionsViewModel.RelativeJudgementFontSize );
												 }

												 // Format grades block accordingly
												 var gradesTable = xpressReport.underlyingReport.Bands.Cast<Band>().FirstOrDefault( b => b.Name == "Notenblockbereich" );
												 // Styling applies only when a band named
												 // Notenblockbereich holds an XRTable named
												 // Notenblock.
												 if ( gradesTable != null && gradesTable.Controls[ "Notenblock" ] is XRTable gradesControl )
												 {
													 UpdateGradesBlockStyle( gradesControl, printingOptionsViewModel );

													 if ( printingOptionsViewModel.RelativeGradeFontSize != 0 )
														 XpressReport.ChangeControlFontSize( gradesControl, printingOptionsViewModel.RelativeGradeFontSize );
												 }

												 // Collect selected judgement movable controls
												 var subjectsInOrder = prepressViewModel.SelectedJudgements.Where( j => j.IsSelected ).Select( j => j.Object ).ToArray();

												 // Set page break for judgements
												 // If we enable per-subject page break, we must find the table for the first subject and set the manual page break for it
												 if ( prepressViewModel.IsPageBreakEnabled && subjectsInOrder.Length > 0 )
												 {
													 // For each selected subject, in order, finds the
													 // first movable table with a row whose first cell
													 // starts with the subject title stripped of a BZ, GE
													 // or RIK marker. Example: BZ Deutsch and Deutsch RIK
													 // both search for Deutsch. Subjects without a table
													 // get no break.
													 var subjectTables = new List<XRTable>();
													 foreach ( var subject in subjectsInOrder )
													 {
														 XRTable subjectTable = null;
														 foreach ( XRTable table in movableControls )
														 {
															 foreach ( XRTableRow row in table.Rows )
															 {
																 if ( row.Cells.Count == 0 )
																	 continue;

																 var firstCell = row.Cells[ 0 ];
																 var subjectName = subject.Title;
																 if ( subjectName.StartsWith( "BZ " ) || subjectName.StartsWith( "GE " ) )
																	 subjectName = subjectName.Substring( 3 );
																 if ( subjectName.EndsWith( " BZ" ) || subjectName.EndsWith( " GE" ) )
																	 subjectName = subjectName.Substring( 0, subjectName.Length - 3 );
																 if ( subjectName.StartsWith( "RIK " ) )
																	 subjectName = subjectName.Substring( 4 );
																 if ( subjectName.EndsWith( " RIK" ) )
																	 subjectName = subjectName.Substring( 0, subjectName.Length - 4 );

																 if ( firstCell.Text.StartsWith( subjectName ) )
																 {
																	 subjectTable = table;
																	 break;
																 }
															 }

															 if ( subjectTable != null )
																 break;
														 }

														 if ( subjectTable != null )
															 subjectTables.Add( subjectTable );
													 }

													 foreach ( var subjectTable in subjectTables )
													 {
														 var pageBreak = new XRPageBreak();
														 xpressReport.underlyingReport.Bands[ BandKind.Detail ].Controls.Add( pageBreak );
														 // The break sits one report unit above the table's
														 // top in the detail band, including before the first
														 // subject.
														 pageBreak.LocationF = new PointF( 0.0f, subjectTable.TopF - 1.0f );
													 }
												 }

												 // The page-count checks and the later export work on
												 // these rendered pages.
												 var pages = xpressReport.GetPages();

												 // Try to reduce page number, make actions up to 2 times and save
												 if ( !( prepressViewModel.IsPageBreakEnabled && subjectsInOrder.Length > 0 ) && pages.Length > 1 && !prepressViewModel.IsDuplexEnabled && prepressViewModel.IsPagePreventionEnabled )
												 {
													 // Page reduction runs only without per-subject
													 // breaks, with more than one page, without duplex
													 // and when it is enabled. Fonts shrink by one step
													 // up to twice, stopping as soon as the count drops.
													 // Example: 3 pages that stay 3 after both tries
													 // leave k at 2, and ChangeFontSize(2) restores the
													 // original size.
													 var startCount = pages.Length;
													 var success = false;
													 int k;
													 for ( k = 0; k < 2; k++ )
													 {
														 xpressReport.ChangeFontSize( -1 );
														 pages = xpressReport.GetPages();
														 if ( pages.Length < startCount )
														 {
															 success = true;
															 break;
														 }
													 }

													 // if smaller font is not helping somehow, revert it
													 if ( !success )
													 {
														 xpressReport.ChangeFontSize( k );
														 pages = xpressReport.GetPages();
													 }
												 }

												 // ArrangeMemos spreads the judgement tables on each
												 // page when whole-page use is chosen.
												 if ( prepressViewModel.IsUseWholePageEnabled )
													 ArrangeMemos( pages );

												 if ( archiveEnabled )
												 {
													 // Archive files are named from the school year,
													 // term, class and student name. A missing school
													 // year uses a fixed placeholder text.
													 var schoolYear = SchoolTimestamp.Current.SchoolYear ?? "Unbekanntes Schuljahr";
													 var schoolTerm = SchoolTimestamp.Current.Term;
													 if ( archivePdf )
													 {
														 var targetPath = Preview.GetTargetPath( ExportFormat.Pdf, schoolYear, schoolTerm, student.ClassName, student.LastName, student.FirstName, "Zeugnis", prepressViewModel.IsHistoryMode );
                                            			 Preview.CreateArchiveDocument( xpressReport.underlyingReport, targetPath );
                                        			 }
													 if ( archiveRtf )
													 {
														 var targetPath = Preview.GetTargetPath( ExportFormat.Rtf, schoolYear, schoolTerm, student.ClassName, student.LastName, student.FirstName, "Zeugnis", prepressViewModel.IsHistoryMode );
                                            			 Preview.CreateArchiveDocument( xpressReport.underlyingReport, targetPath );
													 }
												 }

                                                 if (isHtmlMode)
                                                 {
													 string html;
													 using ( var stream = new MemoryStream() )
													 {
														 // The report is exported to HTML in memory and
														 // decoded as UTF-8. afterHtmlExport receives one
														 // HTML string per student.
														 xpressReport.underlyingReport.ExportToHtml( stream );
														 html = Encoding.UTF8.GetString( stream.ToArray() );
													 }

                                                     afterHtmlExport?.Invoke(html);
                                                 }                                                 

												 if ( prepressViewModel.IsDirectPrintEnabled )
												 {
													 if ( !isRegistred )
													 {
														 // Unregistered installations print with a red
														 // diagonal demo watermark, drawn in front of the
														 // content with an empty page range.
														 var pw = (PageWatermark) xpressReport.underlyingReport.PrintingSystem.Watermark;
														 pw.Text = Jalbebex.Ttg.Text.Resources.Strings.DemoText;
														 pw.TextDirection = DirectionMode.ForwardDiagonal;
														 pw.PageRange = string.Empty;
														 pw.ForeColor = Color.Red;
														 pw.TextTransparency = 0;
														 pw.ShowBehind = false;

														 // retrieve pages again, because we have changed the watermarks and the report would otherwise be outdated as it hasn't been accessed since creation
														 xpressReport.GetPages();
													 }

													 // set printer id directly, so preview is eradicated
													 xpressReport.underlyingReport.PrinterName = selectedPrinterName;
													 xpressReport.underlyingReport.Print();
												 }
												 else
												 {
													 // Each student's watermark is copied onto the merged
													 // report, so the last student's setting is what the
													 // preview shows, unless the demo watermark below
													 // replaces it.
													 mergedReport.PrintingSystem.Watermark.CopyFrom( xpressReport.underlyingReport.Watermark );

													 // Duplex reordering applies only to exactly four
													 // pages and a four-entry order of numbers from 1 to
													 // 4. Example: 4,1,2,3 yields pages 4, 1, 2, 3. Any
													 // other shape keeps the rendered order.
													 if ( prepressViewModel.IsDuplexEnabled && pages.Length == 4 )
													 {
														 var order = prepressViewModel.DuplexPageOrder.Split( ',' );
														 if ( order.Length == 4 )
														 {
															 var isNatural = order.All( e => int.TryParse( e, out int x ) && x >= 1 && x <= 4 );
															 if ( isNatural )
															 {
																 var newPages = new List<Page>();
																 foreach ( var orderIndexS in order )
																 {
																	 var orderIndex = int.Parse( orderIndexS );
																	 newPages.Add( pages[ orderIndex - 1 ] );
																 }

																 pages = newPages.ToArray();
															 }
														 }
													 }

													 mergedReport.Pages.AddRange( pages );
												 }

												 // Advances the progress after every student, whether
												 // printed or collected.
												 i++;
												 var currentValue = i;
												 MainWindow.Instance.Dispatcher.Invoke( () => MainWindow.SetProgressValue( currentValue ) );
											 }

											 mergedReport.PrintingSystem.ContinuousPageNumbering = false;

											 if (!isRegistred && !prepressViewModel.IsDirectPrintEnabled)
											 {
												 var watermark = (PageWatermark) mergedReport.PrintingSystem.Watermark;
												 watermark.Text = Jalbebex.Ttg.Text.Resources.Strings.DemoText;
												 watermark.TextDirection = DirectionMode.ForwardDiagonal;
												 watermark.PageRange = string.Empty;
												 watermark.ForeColor = Color.Red;
												 watermark.TextTransparency = 0;
												 watermark.ShowBehind = false;
											 }

											 // No preview window opens in direct-print or HTML
											 // mode, and the job still returns true.
											 if ( !prepressViewModel.IsDirectPrintEnabled && !isHtmlMode )
												 PrintPreviewWindow.ShowPreview( mergedReport, null );

											 return true;
										 } );

			// Restores the printer recorded by getCount when the current one differs.
			var progressFinishedCallback = new Action<bool>( ( result ) =>
			{
				var currentPrinterName = Printer.GetCurrentPrinter();
				if ( ( defaultPrinterName != currentPrinterName ) )
					Printer.SetCurrentPrinter( defaultPrinterName, true );
			} );

			var job = new PrimaryJob<bool>( action, getCount, progressFinishedCallback );
			// The progress caption depends on whether direct printing is on.
			job.Execute( prepressViewModel.IsDirectPrintEnabled ? "Der Druck läuft..." : "Die Druckvorschau wird erstellt..." );
		}

		/// <summary>
		/// Evaluates the placeholders in the text cell of each subtitle or sentence table in the
		/// detail band against the student, top to bottom. Tables without a Sentence_Row or
		/// Sentence_TextCell are skipped.
		/// </summary>
		private static void FillPlaceholders( XtraReport report, CheckedReportTemplate checkedReportTemplate, Student student )
		{
			var detailBand = report.Bands[ BandKind.Detail ];
			if ( detailBand == null )
				return;

			var tables = detailBand.Controls.OfType<XRTable>().Where( t => t.Name.StartsWith( "Subtitle_Table" ) || t.Name.StartsWith( "Sentence_Table" ) ).OrderBy( t => t.TopF );
			foreach ( var table in tables )
			{
				var row = table.Controls.OfType<XRTableRow>().FirstOrDefault( r => r.Name.StartsWith( "Sentence_Row" ) );
				if ( row == null )
					continue;

				var textCell = row.Controls.OfType<XRTableCell>().FirstOrDefault( c => c.Name.StartsWith( "Sentence_TextCell" ) );
				if ( textCell == null )
					continue;
				
				textCell.Text = textCell.Text.Evaluate( student, false );
			}
		}

		/// <summary>
		/// Rewrites check-mark tables for printing. Subtitle rows supply the option texts, which
		/// stay in effect for the following sentence tables until the next subtitle row. In a
		/// sentence row, the marked cell is the one whose text equals the CheckMarkSymbol
		/// parameter, or r when that parameter is missing. Sub-variants put the marked option's
		/// text into the sentence. Otherwise only the marked cell stays, showing its option text.
		/// </summary>
		private static void TransformCheckedReport( XtraReport report, CheckedReportTemplate template, bool isSubVariant, Student student )
		{
			var detailBand = report.Bands[ BandKind.Detail ];
			if ( detailBand == null )
				return;

			// Check-mark alignment and font come from the checked-report style settings. With no
			// setting, alignment is right and the font is Calibri.
			var writeCheckMarkInCenter = (bool?) AppConfig.GetValue( "CheckedReportStyle.IsCheckMarkMiddleCenter" ) ?? false;
			var checkMarkFamilyName = (string) AppConfig.GetValue( "CheckedReportStyle.CheckMarkSubtitleFontFamily" );

			int? textCellWidth = null;
			var checkMarkTexts = new List<string>();
			Parameter checkMarkSymbol = report.Parameters.Cast<Parameter>().FirstOrDefault( p => p.Name == "CheckMarkSymbol" );

			// Replace all subtitle tables
			var tables = detailBand.Controls.OfType<XRTable>().Where( t => t.Name.StartsWith( "Subtitle_Table" ) || t.Name.StartsWith( "Sentence_Table" ) ).OrderBy( t => t.TopF );
			foreach ( var table in tables )
			{
				var subtitleRow = table.Controls.OfType<XRTableRow>().FirstOrDefault( r => r.Name.StartsWith( "Subtitle_Row" ) );
				if ( subtitleRow != null )
				{
					// Store check mark texts and remove them from the subtitle row
					checkMarkTexts.Clear();
					// The option texts are read from the cells before the cells are removed, so
					// the header row keeps only its title cell, which loses its border.
					var checkMarkCellMain = subtitleRow.Controls.OfType<XRTableCell>().FirstOrDefault( c => c.Name.StartsWith( "Subtitle_TextCell" ) );
					var checkMarkCells = subtitleRow.Controls.OfType<XRTableCell>().Where( c => c.Name.StartsWith( "Subtitle_CheckMarkCell" ) ).ToArray();
					for ( var i = 0; i < checkMarkCells.Length; i++ )
					{
						var checkMarkCell = checkMarkCells[ i ];
						checkMarkTexts.Add( checkMarkCell.Text );
						subtitleRow.Controls.Remove( checkMarkCell );
					}

					// Hide border of the title cell
					if (checkMarkCellMain != null)
						checkMarkCellMain.BorderWidth = 0;
				}

				var sentenceRow = table.Controls.OfType<XRTableRow>().FirstOrDefault( r => r.Name.StartsWith( "Sentence_Row" ) );
				if ( sentenceRow != null )
				{
					var textCell = sentenceRow.Controls.OfType<XRTableCell>().FirstOrDefault( c => c.Name.StartsWith( "Sentence_TextCell" ) );

					var checkMarkCells = sentenceRow.Controls.OfType<XRTableCell>().Where( c => c.Name.StartsWith( "Sentence_CheckMarkCell" ) ).ToArray();

					// Index of the marked cell among this row's check-mark cells.
					var checkMarkIndex = checkMarkCells.IndexOf( c => c.Text == ( checkMarkSymbol?.Value?.ToString() ?? "r" ) );
					if ( isSubVariant )
					{
						if ( textCell != null )
						{
							// The placeholder [Auswahl] takes the option text at the marked index.
							// Example: with options A, B, C and the second cell marked, it becomes
							// B. No marked cell, or too few options, gives an empty string.
							var checkMark = checkMarkIndex >= 0 && checkMarkIndex < checkMarkTexts.Count ? checkMarkTexts[ checkMarkIndex ] : string.Empty;
							textCell.Text = textCell.Text.Replace( "[Auswahl]", checkMark );
						}

						foreach ( var checkMarkCell in checkMarkCells )
							sentenceRow.Controls.Remove( checkMarkCell );
					}
					else
					{
						for ( var i = 0; i < checkMarkCells.Length; i++ )
						{
							var checkMarkCell = checkMarkCells[ i ];

							if ( checkMarkCell.Text == ( checkMarkSymbol?.Value?.ToString() ?? "r" ) )
							{
								// Align the check mark
								if ( writeCheckMarkInCenter )
									checkMarkCell.TextAlignment = TextAlignment.MiddleCenter;
								else
									checkMarkCell.TextAlignment = TextAlignment.MiddleRight;

								// Set font family to every checkmark
								checkMarkCell.Font = new Font( checkMarkFamilyName ?? "Calibri", textCell?.Font.Size ?? 11.0f, checkMarkCell.Font.Style );

								// Calc optimal cell width, to match the view, knowing needed with by the lenght of the text
								textCellWidth = 80; // tenths of a millimetre
								// Width of the kept cell: at least 80 tenths of a millimetre,
								// widened to the widest option text measured. All template entries
								// are measured, unless the text cell's own entry is found by its
								// text and an Id in the row name. In that case only the nearest
								// Subtitle entry at or before it counts.
								var sentence = template.Entries.ToArray();
								var subtitle = template.Entries.FirstOrDefault( e => e.Text == textCell?.Text && sentenceRow.Name.Contains( e.Id.ToString( "N" ) ) );
								if ( subtitle != null )
								{
									var indexOfsubtitle = template.Entries.IndexOf( subtitle );
									for ( ; indexOfsubtitle >= 0; indexOfsubtitle-- )
									{
										var entry = template.Entries[ indexOfsubtitle ];
										if ( entry.Type == CheckedReportEntryType.Subtitle )
										{
											sentence = new[] { entry };
											break;
										}
									}
								}

								foreach ( var subtitle2 in sentence )
								{
									foreach ( var checkMark in subtitle2.CheckMarkTexts )
									{
										int textWidthTenthMm = 0;
										// The text is measured on the UI thread with a Graphics
										// for the main window's handle, and the result is
										// converted from pixels to tenths of a millimetre.
										MainWindow.Instance.Dispatcher.Invoke( () =>
										{
											using ( Graphics g = Graphics.FromHwnd( new WindowInteropHelper( System.Windows.Application.Current.MainWindow ).Handle ) )
											{
												SizeF size = g.MeasureString( checkMark.Text, checkMarkCell.Font );
												textWidthTenthMm = (int) CheckedReportTemplate.PixelToTenthMm( size.Width );
											}
										}, DispatcherPriority.Send );

										if ( textWidthTenthMm > textCellWidth )
											textCellWidth = textWidthTenthMm;
									}
								}

								// Example: a widest option of 150 gives 160, so in a table 1800
								// wide the text cell becomes 1640.
								textCellWidth += 10; // Make it +1 mm broader

								// Update checkmark cell text to the current option
								checkMarkCell.Text = i < checkMarkTexts.Count ? checkMarkTexts[ i ] : string.Empty;
							}
							else
								// Remove unused check marks
								sentenceRow.Controls.Remove( checkMarkCell );
						}

						// Make sentence textbox as small as it needs for all texts
						if ( textCell != null )
							textCell.WidthF = table.WidthF - ( textCellWidth ?? 0 );
					}
				}
			}
		}

		/// <summary>
		/// Spreads the judgement tables on a page when they end close to the bottom panel. Example:
		/// three tables with 60 units left above the last panel give a step of 60 / 4 = 15, so the
		/// second table moves down 15, the third 30, and the first stays put.
		/// </summary>
		private static void ArrangeMemos( IEnumerable<Page> pages )
		{
			foreach ( var page in pages )
			{
				var watermarkBrick = page.InnerBricks.FirstOrDefault( b => b is CompositeBrick ) as CompositeBrick;
				if ( watermarkBrick == null )
					continue;

				// Content bricks are sorted top to bottom, then left to right. The last panel
				// brick is the lower limit, and the tables whose owner name starts with TTGx are
				// the ones moved.
				var bricks = watermarkBrick.InnerBricks.OrderBy( b => b.Location.Y ).ThenBy( b => b.Location.X ).ToArray();
				var lastControl = bricks.LastOrDefault( b => b is PanelBrick );
				if ( lastControl == null )
					continue;

				var tableBricks = bricks.OfType<TableBrick>().Where( b => b.BrickOwner != null && b.BrickOwner.Name.StartsWith( "TTGx" ) ).ToArray();
				var owners = bricks.OfType<TableBrick>().Where( b => b.BrickOwner != null && b.BrickOwner.Name.StartsWith( "TTGx" ) ).Select( b => b.BrickOwner ).ToArray();
				if ( tableBricks.Length <= 1 )
					continue; // Ein oder kein Bereich, nichts zu tun.

				// Anordnen
				var lastTableBrick = tableBricks.Last();
				var distance = lastControl.Location.Y - ( lastTableBrick.Location.Y + lastTableBrick.Size.Height );
				if ( distance > watermarkBrick.Size.Height / 2.0f )
					continue; // Es liegt schon ein großer Abstand vor, daher ist keine Verteilung nötig.

				var step = distance / ( tableBricks.Length + 1.0f );
				float? offset = null;
				for ( var i = 1; i < tableBricks.Length; i++ )
				{
					var tableBrick = tableBricks[ i ];
					if ( offset == null )
					{
						// Only the first moved table probes the offset, and the later ones reuse
						// it.
						var originalPosition = tableBrick.Location.Y;
						tableBrick.Location = new PointF( tableBrick.Location.X, 0.0f );
						// Den Versatz der Location über die Nullposition ermitteln.
						offset = tableBrick.Location.Y;
						tableBrick.Location = new PointF( tableBrick.Location.X, originalPosition + step * i - offset.Value );
					}
					else
						tableBrick.Location = new PointF( tableBrick.Location.X, tableBrick.Location.Y + step * i - offset.Value );
				}
			}
		}

		/// <summary>
		/// Colours the grade cells with the configured background. With the alternative layout,
		/// grade cells also get a white top border and subject cells a dotted bottom border in that
		/// colour. Named styles take precedence: when both exist, only the styles are changed.
		/// </summary>
		private static void UpdateGradesBlockStyle( XRTable gradesTable, PrintingOptionsViewModel printingOptionsViewModel )
		{
			var color = Color.FromArgb( printingOptionsViewModel.GradeBackground.Value.A, printingOptionsViewModel.GradeBackground.Value.R, printingOptionsViewModel.GradeBackground.Value.G, printingOptionsViewModel.GradeBackground.Value.B );
			var stylesheet = gradesTable.Report as XtraReport;
			var pedantStyleLeft = stylesheet.StyleSheet[ "NotenblockFach" ];
			var pedantStyleRight = stylesheet.StyleSheet[ "NotenblockNote" ];
			if ( pedantStyleLeft != null && pedantStyleRight != null )
			{
				pedantStyleRight.BackColor = color;
				if ( printingOptionsViewModel.IsAlternativeGradesBlockEnabled == true )
				{
					pedantStyleLeft.Borders = BorderSide.Bottom;
					pedantStyleLeft.BorderDashStyle = BorderDashStyle.Dot;
					pedantStyleLeft.BorderWidth = 1.0f;
					pedantStyleLeft.BorderColor = color;

					pedantStyleRight.Borders = BorderSide.Top;
					pedantStyleRight.BorderWidth = 2.0f;
					pedantStyleRight.BorderColor = Color.White;
				}

				return;
			}

			// Without the styles, cells are chosen by row width. 8 cells style grade columns 1, 4,
			// 7 and subject columns 0, 3, 6. 5 cells use 1, 4 and 0, 3, and 2 or 3 cells use 1 and
			// 0. Rows of other widths stay unchanged.
			foreach ( XRTableRow row in gradesTable.Rows )
			{
				if ( row.Cells.Count == 8 )
				{
					row.Cells[ 1 ].BackColor = color;
					row.Cells[ 4 ].BackColor = color;
					row.Cells[ 7 ].BackColor = color;
					if ( printingOptionsViewModel.IsAlternativeGradesBlockEnabled == true )
					{
						row.Cells[ 1 ].Borders = BorderSide.Top;
						row.Cells[ 1 ].BorderWidth = 2.0f;
						row.Cells[ 1 ].BorderColor = Color.White;

						row.Cells[ 4 ].Borders = BorderSide.Top;
						row.Cells[ 4 ].BorderWidth = 2.0f;
						row.Cells[ 4 ].BorderColor = Color.White;

						row.Cells[ 7 ].Borders = BorderSide.Top;
						row.Cells[ 7 ].BorderWidth = 2.0f;
						row.Cells[ 7 ].BorderColor = Color.White;

						row.Cells[ 0 ].Borders = BorderSide.Bottom;
						row.Cells[ 0 ].BorderDashStyle = BorderDashStyle.Dot;
						row.Cells[ 0 ].BorderWidth = 1.0f;
						row.Cells[ 0 ].BorderColor = color;

						row.Cells[ 3 ].Borders = BorderSide.Bottom;
						row.Cells[ 3 ].BorderDashStyle = BorderDashStyle.Dot;
						row.Cells[ 3 ].BorderWidth = 1.0f;
						row.Cells[ 3 ].BorderColor = color;

						row.Cells[ 6 ].Borders = BorderSide.Bottom;
						row.Cells[ 6 ].BorderDashStyle = BorderDashStyle.Dot;
						row.Cells[ 6 ].BorderWidth = 1.0f;
						row.Cells[ 6 ].BorderColor = color;
					}
				}

				if ( row.Cells.Count == 5 )
				{
					row.Cells[ 1 ].BackColor = color;
					row.Cells[ 4 ].BackColor = color;
					if ( printingOptionsViewModel.IsAlternativeGradesBlockEnabled == true )
					{
						row.Cells[ 1 ].Borders = BorderSide.Top;
						row.Cells[ 1 ].BorderWidth = 2.0f;
						row.Cells[ 1 ].BorderColor = Color.White;

						row.Cells[ 4 ].Borders = BorderSide.Top;
						row.Cells[ 4 ].BorderWidth = 2.0f;
						row.Cells[ 4 ].BorderColor = Color.White;

						row.Cells[ 0 ].Borders = BorderSide.Bottom;
						row.Cells[ 0 ].BorderDashStyle = BorderDashStyle.Dot;
						row.Cells[ 0 ].BorderWidth = 1.0f;
						row.Cells[ 0 ].BorderColor = color;

						row.Cells[ 3 ].Borders = BorderSide.Bottom;
						row.Cells[ 3 ].BorderDashStyle = BorderDashStyle.Dot;
						row.Cells[ 3 ].BorderWidth = 1.0f;
						row.Cells[ 3 ].BorderColor = color;
					}
				}

				if ( row.Cells.Count == 2 || row.Cells.Count == 3 )
				{
					row.Cells[ 1 ].BackColor = color;
					if ( printingOptionsViewModel.IsAlternativeGradesBlockEnabled == true )
					{
						row.Cells[ 1 ].Borders = BorderSide.Top;
						row.Cells[ 1 ].BorderWidth = 2.0f;
						row.Cells[ 1 ].BorderColor = Color.White;

						row.Cells[ 0 ].Borders = BorderSide.Bottom;
						row.Cells[ 0 ].BorderDashStyle = BorderDashStyle.Dot;
						row.Cells[ 0 ].BorderWidth = 1.0f;
						row.Cells[ 0 ].BorderColor = color;
					}
				}
			}
		}

		[Conditional( "DEBUG" )]
		private static void SavePagesToXml( IEnumerable<Page> pages, string fileName )
		{
			var path = System.IO.Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), fileName );

			var doc = new XDocument { Declaration = new XDeclaration( "1.0", "utf-8", "yes" ) };
			var root = new XElement( "Pages" );
			foreach ( var page in pages )
			{
				var xpage = new XElement( "Page" );
				xpage.SetAttributeValue( "location", page.Location.X.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + page.Location.Y.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
				xpage.SetAttributeValue( "size", page.Size.Width.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + page.Size.Height.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
				xpage.SetAttributeValue( "rect", page.Rect.Left.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + page.Rect.Top.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + page.Rect.Right.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + page.Rect.Bottom.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
				xpage.SetAttributeValue( "margins", page.MarginsF.Left.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + page.MarginsF.Top.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + page.MarginsF.Right.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + page.MarginsF.Bottom.ToString( System.Globalization.CultureInfo.InvariantCulture ) );

				foreach ( var brickBase in page.InnerBricks.OrderBy( b => b.Location.Y ).ThenBy( b => b.Location.X ) )
					ReportCardViewModel.SaveBrickToXml( xpage, brickBase );

				root.Add( xpage );
			}

			doc.Add( root );
			doc.Save( path );
		}

		[Conditional( "DEBUG" )]
		private static void SaveBrickToXml( XElement parent, BrickBase brickBase )
		{
			var xbrick = new XElement( brickBase.GetType().Name );
			var xvb = brickBase as VisualBrick;
			if ( xvb != null )
				xbrick.SetAttributeValue( "name", xvb.BrickOwner != null ? xvb.BrickOwner.Name : string.Empty );

			xbrick.SetAttributeValue( "location", brickBase.Location.X.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + brickBase.Location.Y.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
			xbrick.SetAttributeValue( "size", brickBase.Size.Width.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + brickBase.Size.Height.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
			xbrick.SetAttributeValue( "rect", brickBase.Rect.Left.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + brickBase.Rect.Top.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + brickBase.Rect.Right.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ", " + brickBase.Rect.Bottom.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
			if ( xvb != null && !string.IsNullOrWhiteSpace( xvb.Text ) )
			{
				xbrick.Value = xvb.Text;
			}

			var c = brickBase as CompositeBrick;
			if ( c != null )
			{
				foreach ( var ib in c.InnerBricks.OrderBy( b => b.Location.Y ).ThenBy( b => b.Location.X ) )
					ReportCardViewModel.SaveBrickToXml( xbrick, ib );
			}
			else
			{
				var b = brickBase as Brick;
				if ( b != null )
				{
					foreach ( var ib in b.Bricks.Cast<BrickBase>().OrderBy( bb => bb.Location.Y ).ThenBy( bb => bb.Location.X ) )
						ReportCardViewModel.SaveBrickToXml( xbrick, ib );
				}
			}

			parent.Add( xbrick );
		}

		/// <summary>
		/// Assembles one student's XpressReport from a first-page header, a last-page footer, a
		/// default header and footer for further pages, an optional grades block and the detail
		/// template. It then binds the report to that student's data and creates it.
		/// </summary>
		private static XpressReport LoadReport( PrepressViewModel prepressViewModel, Student student, bool useInclusionTemplate, bool isCheckedReportMode )
		{
			XpressTemplate headerTemplate = null;
			XpressTemplate footerTemplate = null;
			XpressTemplate defaultHeaderTemplate = null;
			XpressTemplate defaultFooterTemplate = null;
			XpressTemplate gradesBlockTemplate = null;

			string defaultHeaderPath = Path.Combine( Folder.DynamicReportHeaderTemplates, "Seitenkopf (wird automatisch für mehrseitige Zeugnisse benutzt).repx" );
			string defaultFooterPath = Path.Combine( Folder.DynamicReportFooterTemplates, "Seitenfuß (wird automatisch für mehrseitige Zeugnisse benutzt).repx" );
			string defaultHeaderCheckedReportPath = Path.Combine( Folder.DynamicReportHeaderTemplates, "Seitenkopf AKZ (wird automatisch für mehrseitige Zeugnisse benutzt).repx" );
			string defaultFooterCheckedReportPath = Path.Combine( Folder.DynamicReportFooterTemplates, "Seitenfuß AKZ (wird automatisch für mehrseitige Zeugnisse benutzt).repx" );

			// In checked-report mode, the AKZ variants of the default header and footer replace
			// the standard ones when those files exist.
			if ( isCheckedReportMode && File.Exists( defaultHeaderCheckedReportPath ) )
				defaultHeaderPath = defaultHeaderCheckedReportPath;

			if ( isCheckedReportMode && File.Exists( defaultFooterCheckedReportPath ) )
				defaultFooterPath = defaultFooterCheckedReportPath;

			// Detail-abhängige Templates laden
			if ( prepressViewModel.SelectedHeaderTemplate != null && prepressViewModel.SelectedHeaderTemplate.Path != "Keinen Kopfbereich verwenden.repx" )
				headerTemplate = new FileTemplate( prepressViewModel.SelectedHeaderTemplate.Path );

			// A default header is loaded only when a first-page header was chosen and the default
			// file exists. The same holds for footers.
			if ( headerTemplate != null && DiskProxy.FileExists( defaultHeaderPath ) )
				defaultHeaderTemplate = new FileTemplate( defaultHeaderPath );

			if ( prepressViewModel.SelectedFooterTemplate != null && prepressViewModel.SelectedFooterTemplate.Path != "Keinen Fußbereich verwenden.repx" )
				footerTemplate = new FileTemplate( prepressViewModel.SelectedFooterTemplate.Path );

			if ( footerTemplate != null && DiskProxy.FileExists( defaultFooterPath ) )
				defaultFooterTemplate = new FileTemplate( defaultFooterPath );

			// The inclusion template is copied from the static templates only when it is requested
			// and missing.
			var inclusionTemplatePath = Path.Combine( Folder.DynamicReportTemplates, "Zeugnis RIK.repx" );
			// Install inclusion report template
			if ( useInclusionTemplate && !DiskProxy.FileExists( inclusionTemplatePath ) )
				MainData.CopyFile( Path.Combine( RelativeFolder.StaticReportTemplates, "Zeugnis RIK.repx" ), inclusionTemplatePath, true );

			// Filter the templates before loading, and select only appropriate ones
			var ignoreCheckBoxTemplates = prepressViewModel.SelectedDetailTemplate.Path.StartsWith( Folder.DynamicCheckedReportTemplates );
			// Details from the checked-report folder never use the inclusion template.
			if ( ignoreCheckBoxTemplates )
				useInclusionTemplate = false;
			
			// The fixed sentinel paths mean no separate grades block. A real file is used unless
			// the inclusion template is in use.
			if ( prepressViewModel.SelectedGradesBlockTemplate != null && prepressViewModel.SelectedGradesBlockTemplate.Path != "Notenblock aus Hauptbereichsvorlage verwenden.repx" && prepressViewModel.SelectedGradesBlockTemplate.Path != "Keinen Notenblock verwenden.repx" )
			{
				var hideGradesBlock = useInclusionTemplate;
				if ( !hideGradesBlock )
					gradesBlockTemplate = new FileTemplate( prepressViewModel.SelectedGradesBlockTemplate.Path );
			}

			// Load the report document
			XpressTemplate detailTemplate;
			if ( isCheckedReportMode )
			{
				XtraReport checkedReportPreview;
				Guid detailTemplateId;
				var detailReportPath = (( useInclusionTemplate ) ? inclusionTemplatePath : prepressViewModel.SelectedDetailTemplate.Path);
				// .crep files go through the cross and smithy services, and any other file goes
				// through CheckedReport for this student.
				if (Path.GetExtension(detailReportPath).ToLower() == ".crep")
				{
					var crossService = new CrossService();

					var smithyService = new SmithyService();
					CrossTemplate template = crossService.LoadTemplate(detailReportPath);
					SmithyDocument document = crossService.CreateSmithyDocument(template);

					checkedReportPreview = smithyService.GenerateXtraReport(document);
					FillCheckMarks(checkedReportPreview, template);

					// A template without an Id gets Guid.Empty.
					if (template.Id.HasValue)
						detailTemplateId = (Guid) template.Id;
					else
						detailTemplateId = Guid.Empty;
				}
				else
				{
					var checkedReportTemplate = new CheckedReportTemplate(useInclusionTemplate ? inclusionTemplatePath : prepressViewModel.SelectedDetailTemplate.Path);
					var checkedReport = new CheckedReport(student, checkedReportTemplate);
					checkedReport.Load();
					checkedReportPreview = checkedReport.CreateReport();
					detailTemplateId = checkedReportTemplate.Id;
				}

				// The layout is copied through a memory stream into a NonPersistentTemplate, so
				// the generated report can be disposed afterwards.
				detailTemplate = new NonPersistentTemplate(detailTemplateId);
				using ( var memoryStream = new MemoryStream() )
				{
					checkedReportPreview.SaveLayout( memoryStream );
					((NonPersistentTemplate)detailTemplate).LoadFromStream(memoryStream, false );
				}

				checkedReportPreview.Dispose();
			}
			else
			{
				detailTemplate = new FileTemplate( useInclusionTemplate ? inclusionTemplatePath : prepressViewModel.SelectedDetailTemplate.Path );
			}
			
			// Load print options
			var printingOptions = new PrintingOptionsViewModel();
			printingOptions.Load();

			var xpressReport = new XpressReport
				               {
					               HeaderFirstPageTemplate = headerTemplate,
					               FooterLastPageTemplate = footerTemplate,
					               DefaultHeaderTemplate = defaultHeaderTemplate,
					               DefaultFooterTemplate = defaultFooterTemplate,
					               GradesBlockTemplate = gradesBlockTemplate,
					               DetailTemplate = detailTemplate
				               };

			xpressReport.IsCenteringEnabled = printingOptions.IsCenteringEnabled == true;

			var studentData = new List<StudentData>();

			// History mode passes the chosen class year, term and previous class name. Otherwise
			// these are null.
			studentData.Add( new StudentData( student, prepressViewModel.IsHistoryMode ? prepressViewModel.SelectedClassYear : (int?) null, prepressViewModel.IsHistoryMode ? prepressViewModel.SelectedTerm : (int?) null, prepressViewModel.IsHistoryMode ? prepressViewModel.PreviousClassName : null ) );

			StudentDataCollection studentDataCollection = new StudentDataCollection( studentData );

			xpressReport.DataSource = studentDataCollection;
			xpressReport.Create();

			return xpressReport;
		}

		private static void FillCheckMarks( XtraReport detailReport, CrossTemplate checkedReport )
		{
		}

		/// <summary>
		/// Builds a free list of the selected students' judgements. The Freie Liste template keeps
		/// only its grades table and gets one two-row table per selected subject. It is then saved
		/// back to its file and shown as a list preview, whose callback reopens this dialog.
		/// </summary>
		private void ShowReportPreview( object parameter )
		{
			var viewModel = parameter as StudentPrepressViewModel;
			if ( viewModel == null )
			{
				viewModel = new StudentPrepressViewModel( true );
				viewModel.Load();
			}
			var view = new StudentPrepressView();

			// Preselects the globally active student.
			var activeSelection = viewModel.StudentSelection.Students.FirstOrDefault( s => s.Object == Active.Student );
			if ( activeSelection != null )
			    activeSelection.IsSelected = true;

			var action = new Action<bool?>( result =>
			{
				if ( result == true )
				{
					viewModel.Save();
					var selectedStudents = viewModel.StudentSelection.Students.Where( s => s.IsSelected ).Select( s => s.Object );
					// Selected non-grade subjects become tables. The selection of the first grade
					// subject decides whether the grades band is shown.
					var selectedSubjects = viewModel.SubjectSelection.Subjects.Where( s => s.IsSelected && s.Object.IsGrade == false ).Select( s => s.Object ).Sort();
					var gradesSubject = viewModel.SubjectSelection.Subjects.FirstOrDefault( s => s.Object.IsGrade == true );
					var insertGradesTable = gradesSubject != null && gradesSubject.IsSelected;

					var studentDataCollection = new StudentDataCollection( selectedStudents.Select( s => new StudentData( s ) ).ToList() );

					var localFooterFileInfo = new FileInfo( Path.Combine( Folder.DynamicListTemplates, "Freie Liste.repx" ) );
					// A missing template file stops the preview with InvalidStateException.
					if ( !DiskProxy.FileExists( localFooterFileInfo.FullName ) )
					{
						localFooterFileInfo = new FileInfo( Path.Combine( Folder.DynamicListTemplates, "Freie Liste.repx" ) );
						if ( !DiskProxy.FileExists( localFooterFileInfo.FullName ) )
							throw new InvalidStateException( "Die Programmdatei 'Freie Liste.repx' wurde nicht gefunden." );
					}

					var template = new FileTemplate( localFooterFileInfo.FullName );
					template.Load();

					template.DataSource = studentDataCollection;
					var detailBand = template.UnderlyingReport.Bands[ BandKind.Detail ];
					// With page breaks on, each student except the first starts a new page.
					detailBand.PageBreak = viewModel.SubjectSelection.IsPageBreakEnabled ? PageBreak.BeforeBandExceptFirstEntry : PageBreak.None;

					var gradesTable = template.UnderlyingReport.Bands.Cast<Band>().FirstOrDefault( b => b.Name == "NotenblockBereich" );
					if ( gradesTable != null )
						gradesTable.Visible = insertGradesTable;

					var currentTable = detailBand.Controls.Cast<XRControl>().FirstOrDefault( c => c.Name == "Notenblock" );
					float top;
					if ( currentTable != null )
					{
						// Subject tables start 100 units below the grades table, and all other
						// controls are removed.
						top = currentTable.TopF + currentTable.HeightF + 100;
						foreach ( var control in detailBand.Controls.Cast<XRControl>().ToList() )
						{
							if ( control != currentTable )
								detailBand.Controls.Remove( control );
						}

						detailBand.HeightF = top;
					}
					else
					{
						detailBand.Controls.Clear();
						// Without a grades table, the band is emptied and the tables start at the
						// top.
						detailBand.HeightF = 100;
						top = 0;
					}

					foreach ( var subject in selectedSubjects )
					{
						var table = new XRTable();
						detailBand.Controls.Add( table );
						table.LeftF = 0;
						table.TopF = top;
						// Each table spans the printable width: the page width minus the left and
						// right margins.
						table.WidthF = template.UnderlyingReport.PageWidth - template.UnderlyingReport.Margins.Left - template.UnderlyingReport.Margins.Right;
						table.HeightF = 100;

						var subjectRow = new XRTableRow();
						var textRow = new XRTableRow();
						table.Rows.Add( subjectRow );
						table.Rows.Add( textRow );
						subjectRow.HeightF = 50;
						textRow.HeightF = 50;

						var subjectCell = new XRTableCell();
						var textCell = new XRTableCell();
						subjectRow.Controls.Add( subjectCell );
						textRow.Controls.Add( textCell );
						
						// Set font manually because it's not taken from the designer but from default paper right now...
						subjectCell.Font = new Font( "Calibri", 10, FontStyle.Bold );

						subjectCell.Text = $"{subject.Title}:";

						// The text cell binds to the data field named after the subject, so each
						// student's own judgement text fills it.
						textCell.DataBindings.Add( "Text", null, subject.Name );
						((XRLabel)textCell).Multiline = true;

						// Tables are 100 high with 30 between them. Example: starting at 0, they
						// sit at 0, 130 and 260.
						top += table.HeightF + 30;
					}

					// Writes the edited layout back to the template file before the preview is
					// opened by name.
					template.Save();

					Report.ShowListPreview( "Freie Liste", studentDataCollection, new System.Action( () => MainWindow.Instance.Dispatcher.BeginInvoke( new Action( () => this.ShowReportPreview( viewModel ) ) ) ), isRegistred );
				}
			} );

			var childWindow = new ChildWindow( viewModel, view, "Druckvorschau", "Schließen", action );
			childWindow.ShowModal();
		}

		private bool CanShowCheckReport( object parameter )
		{
			return this.CurrentSchoolClass != null && this.CurrentStudent != null;
		}

		/// <summary>
		/// Opens the archive of report documents for the current class.
		/// </summary>
		private void OpenArchive( object parameter )
		{
			Archive.Open( "Zeugnis", this.CurrentSchoolClass );
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Pastes text into a TextBox at the caret, or over everything when overwrite is set.
		/// Without overwrite it adds a space where the neighbouring text doesn't already end or
		/// start with whitespace. Unless ignoreCase is set, it also lowercases the first letter
		/// when the text continues a sentence. The paste goes through the clipboard, so the
		/// clipboard's previous content is replaced.
		/// </summary>
		public static void InsertText( TextBox textBox, string text, bool ignoreCase, bool overwrite )
		{
			Release.Validate<ArgumentNullException>( textBox != null );
			Release.Validate<ArgumentNullException>( text != null );

			if ( !textBox.IsFocused )
				textBox.Focus();

			if ( overwrite )
				textBox.SelectAll();
			else
			{
				var start = textBox.CaretIndex;
				string beforeText = textBox.Text.Substring( 0, start );
				string afterText = textBox.Text.Substring( start + textBox.SelectionLength );

				// Both flags are true when a space must be added. Before: when there is text that
				// doesn't end in whitespace. After: when the rest doesn't start with whitespace,
				// which includes the end of the text.
				bool beforeHasBlankOrBreak = !string.IsNullOrWhiteSpace( beforeText ) && ( !beforeText.EndsWith( " " ) && !beforeText.EndsWith( "\r" ) && !beforeText.EndsWith( "\n" ) && !beforeText.EndsWith( "\t" ) );
				bool afterHasBlankOrBreak = !afterText.StartsWith( " " ) && !afterText.StartsWith( "\r" ) && !afterText.StartsWith( "\n" ) && !afterText.StartsWith( "\t" );

				if ( !ignoreCase )
				{
					// Example: with the text Er arbeitet before the caret and nothing after, Sehr
					// genau. is inserted as " sehr genau. ". After a period or a colon the capital
					// letter stays.
					beforeText = beforeText.TrimEnd( ' ', '\r', '\n', '\t' );

					// kleinschreibung an den anfang
					if ( !string.IsNullOrWhiteSpace( beforeText ) && !beforeText.EndsWith( "." ) && !beforeText.EndsWith( ":" ) )
						text = text[ 0 ].ToString().ToLower() + text.Substring( 1 );
				}

				if ( beforeHasBlankOrBreak )
					text = " " + text;

				if ( afterHasBlankOrBreak )
					text = text + " ";
			}

			// Setting the clipboard can fail while another process holds it, so up to ten attempts
			// are made 10 ms apart. Failures are swallowed, and if the tenth attempt also fails,
			// nothing is inserted.
			for ( int i = 0; i < 10; i++ )
			{
				try
				{
					System.Windows.Clipboard.SetText( text );
					textBox.Paste();
					break;
				}
				catch
				{
				}

				System.Threading.Thread.Sleep( 10 );
			}
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// Used only by Search.
		/// </summary>
		private readonly MainWindowViewModel mainWindowViewModel;
		/// <summary>
		/// Template cache for GetCheckedReports, valid while checkedReportTemplatesLoaded is set.
		/// </summary>
		private readonly List<CheckedReportTemplate> checkedReportTemplates;

		private SchoolClass currentSchoolClass;
		private Student currentStudent;
        private CheckedReport currentCheckedReport;

		/// <summary>
		/// School-type limits for CurrentTendency, read in Load.
		/// </summary>
		private decimal intermediateSchoolLimit;
		private decimal grammarSchoolLimit;
		private bool isAnyGradeFilled;

		private Rating currentJudgement;

		private ICommand callInvalidationCommand;
		private ICommand callPresetTextCommand;
        private ICommand gotoPreviousStudentCommand;
        private ICommand gotoNextStudentCommand;
        private ICommand callTextModuleInsertionCommand;
        private ICommand clearRatingCommand;
		private ICommand setCurrentJudgementCommand;
		private ICommand setExpandedStateCommand;
        private ICommand openAbsenceViewCommand;
		private ICommand setHistoryVisibilityCommand;
		private ICommand switchHistoryProtectionCommand;
        private ICommand showPrepressCommand;
		private ICommand showReportPreviewCommand;
		private ICommand openArchiveCommand;
		private ICommand openCheckedReportCommand;

        /// <summary>
        /// Registration result from Load. When false, printouts and previews carry the demo
        /// watermark.
        /// </summary>
        private bool isRegistred;
		private bool isGradeBlockExpanded;
		private bool isHistoryProtected;
		private bool isExpand;

		private bool useRepordCardAbbreviations;
		private bool isInfoTooltipVisible;
		private bool isCheckedReportBlockExpanded;
		private bool checkedReportTemplatesLoaded;

		/// <summary>
		/// History position: historyYear is compared with the class year, and historyTerm is 1 or
		/// 2. Shared by the history absence properties, the term navigation and
		/// IsCheckedReportMode.
		/// </summary>
		private bool showHistory;
		private int historyYear;
		private int historyTerm;

		private ICommand gotoPreviousHistoryTermCommand;
		private ICommand gotoNextHistoryTermCommand;
		private ICommand searchCommand;

		/// <summary>
		/// Backing list of SchoolClasses, replaced by Load.
		/// </summary>
		private ObservableCollection<SchoolClass> schoolClasses;
		private ObservableCollection<Student> students;
		private ObservableCollection<Rating> grades;
		private ObservableCollection<Rating> judgements;
		private ObservableCollection<CheckedReport> checkedReports;

		private ICommand roundCommand;
		#endregion

	}
}
