/*
 * Edits one student's school-track recommendation record as a workspace, and lets the user step
 * through the other students of the same class. Most properties read and write straight through to
 * the current Student. Assigning Student first saves any pending changes of the previous one, then
 * makes the new one active and reloads its behaviour ratings and chart points. Tendency is derived
 * from the student's weighted average and the parent's two limits, and is re-announced whenever
 * the parent reports changed limits. Commands cover navigation, copying a date to the whole class,
 * inserting text modules and taking over the computed tendency.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Controls;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.ViewModels
{
	public sealed class ReferenceViewModel : WorkspaceViewModel, IPersistent
	{
		public AllReferencesViewModel Parent { get; private set; }
		public ReferenceViewModel(AllReferencesViewModel parent, [NotNull] SchoolClass schoolClass, Student student)
		{
			Release.Validate<ArgumentNullException>(schoolClass != null, null);
			Release.Validate<ArgumentNullException>(student != null, null);
			Parent = parent;
			// Tendency depends on the parent's limits, so any limit change must refresh its
			// binding even though the student's data is unchanged.
			Parent.LimitsChanged += (s, a) => RaisePropertyChanged("Tendency");

			// The wildcard stands for no concrete class, so the student's own class is used
			// instead; the classmate list and the subject visibility below need a real class year.
			if (schoolClass == Wildcard.AllSchoolClasses)
				schoolClass = student.SchoolClass;

			SchoolClass = schoolClass;
			// Classmates in sorted order; previous and next navigation moves by position in this
			// collection.
			Students = new ObservableCollection<Student>(Student.Repository.Where(s => s.SchoolClass == SchoolClass).Sort());
			// Going through the Student setter runs Load, which fills WorkHabits, SocialBehavior
			// and ChartPoints for the first student; no save happens because no student was set
			// before.
			Student = student;
			// Only grade subjects whose title lacks " Titel" and that are visible for this class
			// year and student are offered.
			Subjects = new List<Subject>(Subject.Repository.Sort().Where(s => s.IsGrade == true && !s.Title.Contains(" Titel") && s.GetVisibility(schoolClass.ClassYear, Student)));
			// Null when no subject passes the filter.
			CurrentSubject = Subjects.FirstOrDefault();
			Title = "Laufbahnempfehlung";
			HelpId = "00B";
		}

		private Subject currentSubject;
		public Subject CurrentSubject
		{
			get { return currentSubject; }
			set
			{
				if (currentSubject != value)
				{
					currentSubject = value;
					RaisePropertyChanged("CurrentSubject");
				}
			}
		}

		public event EventHandler DataUpdatingStarted;
		public event EventHandler DataUpdatingCompleted;

		public SchoolClass SchoolClass { get; set; }
		public List<Subject> Subjects	{ get; private set; }
		public string ClassName	{ get { return Student.SchoolClass.ClassName; } }
		public string LastName { get { return Student.LastName; } }
		public string FirstName	{ get { return Student.FirstName; } }
		public string ProperName { get { return Student.ProperName; } }
		public string Gender { get { return Student.Gender; } }
		/// <summary>
		/// This and the following wrapper properties write into the Student object itself, so edits
		/// here are what HasChanged and Save act on.
		/// </summary>
		public string Trend
		{
			get { return Student.Trend; }
			set
			{
				if (Student.Trend != value)
				{
					Student.Trend = value;
					RaisePropertyChanged("Trend");
				}
			}
		}

		public string Request
		{
			get { return Student.Request; }
			set
			{
				if (Student.Request != value)
				{
					Student.Request = value;
					RaisePropertyChanged("Request");
				}
			}
		}

		public DateTime? ConsultationDate
		{
			get { return Student.ConsultationDate; }
			set
			{
				if (Student.ConsultationDate != value)
				{
					Student.ConsultationDate = value;
					RaisePropertyChanged("ConsultationDate");
				}
			}
		}

		public DateTime? ConsultationTime
		{
			get { return Student.ConsultationTime; }
			set
			{
				if (Student.ConsultationTime != value)
				{
					Student.ConsultationTime = value;
					RaisePropertyChanged("ConsultationTime");
				}
			}
		}
		
		public DateTime? RegistrationDate
		{
			get { return Student.RegistrationDate; }
			set
			{
				if (Student.RegistrationDate != value)
				{
					Student.RegistrationDate = value;
					RaisePropertyChanged("RegistrationDate");
				}
			}
		}

		public string Recommendation
		{
			get { return Student.Recommendation; }
			set
			{
				if (Student.Recommendation != value)
				{
					Student.Recommendation = value;
					RaisePropertyChanged("Recommendation");
				}
			}
		}

		public string Decision
		{
			get { return Student.Decision; }
			set
			{
				if (Student.Decision != value)
				{
					Student.Decision = value;
					RaisePropertyChanged("Decision");
				}
			}
		}

		public string TargetSchool
		{
			get { return Student.TargetSchool; }
			set
			{
				if (Student.TargetSchool != value)
				{
					Student.TargetSchool = value;
					RaisePropertyChanged("TargetSchool");
				}
			}
		}

		public string Reason
		{
			get { return Student.Reason; }
			set
			{
				if (Student.Reason != value)
				{
					Student.Reason = value;
					RaisePropertyChanged("Reason");
				}
			}
		}

		/// <summary>
		/// Held only in this view model and filled by Load from the student's ratings; the setter
		/// does not write back into a rating.
		/// </summary>
		private string workHabits;
		public string WorkHabits
		{
			get { return workHabits; }
			set
			{
				if (workHabits != value)
				{
					workHabits = value;
					RaisePropertyChanged("WorkHabits");
				}
			}
		}

		private string socialBehavior;
		public string SocialBehavior
		{
			get { return socialBehavior; }
			set
			{
				if (socialBehavior != value)
				{
					socialBehavior = value;
					RaisePropertyChanged("SocialBehavior");
				}
			}
		}

		public string ReadableTags
		{
			get { return student.ReadableTags; }
		}

		public string TrendCommandTooltip
		{
			get
			{
				// A stored Term of 1 selects the Trend wording; any other value, including null,
				// selects the Recommendation wording, matching the choice made in SetTrend.
				if ((int?)Setting.Get("Term") == 1)
					return "Übernimmt die berechnete Tendenz als Trend";
				else
					return "Übernimmt die berechnete Tendenz als Empfehlung";
			}
		}

		public string TrendCommandText
		{
			get
			{
				if ((int?)Setting.Get("Term") == 1)
					return "Als Trend übernehmen";
				else
					return "Als Empfehlung übernehmen";
			}
		}

		/// <summary>
		/// One chart point: a subject's grade for one year and term of years 3 and 4.
		/// </summary>
		public class HistoryData
		{
			public HistoryData(Rating rating, int year, int term)
			{
				// For example year 4, term 2 gives the label "4.2".
				this.Title = string.Format("{0}.{1}", year, term);
				// Maps the four terms onto one axis: 3.1 becomes 1, 3.2 becomes 2, 4.1 becomes 3
				// and 4.2 becomes 4; any other year leaves Term at 0.
				if (year == 3)
					this.Term = term;
				if (year == 4)
					this.Term = 2 + term;

				// A rating value that yields no grade is plotted as 0.
				Grade = GradeToColorConverter.GetGrade(rating.GetValue(year, term)) ?? 0.0m;
				Subject = rating.Subject.Title;
			}

			public string Subject { get; private set; }

			public string Title { get; private set; }

			public decimal Term { get; private set; }

			public decimal Grade { get; private set; }
		}

		
		private List<HistoryData> chartPoints;
		public List<HistoryData> ChartPoints
		{
			get { return chartPoints; }
			private set
			{
				if (chartPoints != value)
				{
					chartPoints = value;
					RaisePropertyChanged("ChartPoints");
				}
			}
		}

		/// <summary>
		/// A higher average means worse grades here. With, for example, IntermediateSchoolLimit 3.0
		/// and GrammarSchoolLimit 2.0, an average of 3.4 gives Hauptschule, 2.5 gives Realschule,
		/// 1.7 gives Gymnasium, and 0 gives an empty string.
		/// </summary>
		public string Tendency
		{
			get
			{
				decimal wa = this.Student.WeightedAverage;
				if (wa > Parent.IntermediateSchoolLimit)
					return "Hauptschule";
				if (wa > Parent.GrammarSchoolLimit)
					return "Realschule";
				if (wa > 0.0m)
					return "Gymnasium";
				return string.Empty;
			}
		}

		public string Tags
		{
			get { return Student.Tags; }
		}

		private ICommand closeCommand;
		public ICommand CloseCommand
		{
			get { return closeCommand ?? (closeCommand = new RelayCommand(p => Close(), null, "Zurück")); }
		}

		private ICommand gotoPreviousCommand;
		public ICommand GotoPreviousCommand
		{
			get { return gotoPreviousCommand ?? (gotoPreviousCommand = new RelayCommand(p => GotoPrevious(), p => this.CanGotoPrevious(), "Voriger Schüler")); }
		}

		private ICommand gotoNextCommand;
		public ICommand GotoNextCommand
		{
			get { return gotoNextCommand ?? (gotoNextCommand = new RelayCommand(p => GotoNext(), p => this.CanGotoNext(), "Nächster Schüler")); }
		}

		private ICommand setAsGlobalDateCommand;
		public ICommand SetAsGlobalDateCommand
		{
			get { return setAsGlobalDateCommand ?? (setAsGlobalDateCommand = new RelayCommand(p => this.SetAsGlobalDate(), p => this.CanSetAsGlobalDate())); }
		}

		private ICommand setAsGlobalDate2Command;
		public ICommand SetAsGlobalDate2Command
		{
			get { return setAsGlobalDate2Command ?? (setAsGlobalDate2Command = new RelayCommand(p => this.SetAsGlobalDate2(), p => this.CanSetAsGlobalDate2())); }
		}

		private ICommand callTextModuleInsertionCommand;
		public ICommand CallTextModuleInsertionCommand
		{
			get { return callTextModuleInsertionCommand ?? (callTextModuleInsertionCommand = new RelayCommand(p => this.CallTextModuleInsertion(p), null, "Textbausteine einfügen")); }
		}

		public ObservableCollection<Student> Students { get; private set; }

		private Student student;
		[NotNull]
		public Student Student
		{
			get { return student; }
			set
			{
				if (student != value)
				{
					// Edits are saved before switching, so stepping to another student does not
					// lose them.
					if (student != null && this.HasChanged)
						this.Save();
					student = value;
					RaisePropertyChanged("Student");
					// Also publishes the student as the application-wide active one before
					// reloading.
					Jalbebex.Ttg.Data.Active.SetStudent(student);
					this.Load();
				}
			}
		}

		public bool HasChanged { get { return Student.HasChanged; } }
		public override bool CanClose { get { return true; } }

		private ICommand setTrendCommand;
		public ICommand SetTrendCommand
		{
			// Enabled only while Tendency is non-empty, that is while the weighted average is
			// above 0.
			get { return setTrendCommand ?? (setTrendCommand = new RelayCommand(p => this.SetTrend(p), p => this.Tendency != string.Empty)); }
		}

		public override string ToString()
		{
			return Student.ToString();
		}

		/// <summary>
		/// Names that exist as properties on Student are read from it by reflection and validated
		/// by Student; other names, such as WorkHabits, go to the base validation.
		/// </summary>
		protected override string ValidateProperty(string propertyName)
		{
			var pi = typeof(Student).GetProperty(propertyName);
			if (pi != null)
			{
				object propertyValue = pi.GetValue(Student, null);
				return Student.ValidatePropertyValue(propertyName, propertyValue);
			}

			return base.ValidateProperty(propertyName);
		}

		/// <summary>
		/// Rebuilds the chart points in order year, then term, then subject, adding one point per
		/// weighted subject that the student has a rating for.
		/// </summary>
		private void UpdateChartData()
		{
			var list = new List<HistoryData>();
			for (int year = 3; year <= 4; year++)
			{
				for (int actualterm = 1; actualterm <= 2; actualterm++)
				{
					// Only subjects with a positive weight are charted.
					foreach (var subject in Subject.Repository.Where(s => s.Weight > 0.0m).Sort().ToList())
					{
						var rating = student.Ratings.FirstOrDefault(r => r.Subject == subject);
						if (rating != null)
							list.Add(new HistoryData(rating, year, actualterm));
					}
				}
			}

			try
			{
				this.RaiseDateUpdateStarted();
				// The setter only notifies on a reference change; emptying the old list and
				// passing through null raises an extra notification, and anyone still holding the
				// old list sees it emptied.
				if (this.ChartPoints != null)
				{
					this.ChartPoints.Clear();
					this.ChartPoints = null; //force update
				}
				this.ChartPoints = list;
			}
			finally
			{
				this.RaiseDateUpdateCompleted();
			}
		}

		/// <summary>
		/// A missing behaviour rating clears the field instead of keeping the previous student's
		/// text.
		/// </summary>
		public bool Load()
		{
			var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Title == "Arbeitsverhalten");
			WorkHabits = rating != null ? rating.Current : string.Empty;

			rating = Student.Ratings.FirstOrDefault(r => r.Subject.Title == "Sozialverhalten");
			SocialBehavior = rating != null ? rating.Current : string.Empty;

			UpdateChartData();

			return true;
		}

		/// <summary>
		/// Calls Student.Save only when something changed, and reports true either way.
		/// </summary>
		public bool Save()
		{
			if (this.HasChanged)
				Student.Save();
			return true;
		}

		private void GotoPrevious()
		{
			// No bounds check here; CanGotoPrevious keeps the index at 1 or more.
			int index = Students.IndexOfReference(Student);
			index--;
			Student = Students[index];
		}

		private bool CanGotoPrevious()
		{
			// Navigation is blocked while validation reports an error, so invalid input cannot be
			// carried past by switching students.
			return string.IsNullOrEmpty(Error) && Students.IndexOfReference(Student) > 0;
		}

		private void GotoNext()
		{
			int index = Students.IndexOfReference(Student);
			index++;
			Student = Students[index];
		}

		private bool CanGotoNext()
		{
			return string.IsNullOrEmpty(Error) && Students.IndexOfReference(Student) < Students.Count - 1;
		}

		/// <summary>
		/// After confirmation, copies this student's consultation date to every other classmate and
		/// saves each one right away; the current student is skipped because its value is already
		/// set.
		/// </summary>
		private void SetAsGlobalDate()
		{
			if (Dialog.ShowQuestion("Möchten Sie das eingestellte Beratungsdatum für die ganze Klasse übernehmen?", null, "Übernehmen", "Nicht übernehmen", false))
			{
				foreach (var student in this.Students)
				{
					if (student != this.Student)
					{
						student.ConsultationDate = this.ConsultationDate;
						student.Save();
					}
				}
			}
		}

		private bool CanSetAsGlobalDate()
		{
			return Student.ConsultationDate.HasValue;
		}

		/// <summary>
		/// Same as SetAsGlobalDate, but for the registration date.
		/// </summary>
		private void SetAsGlobalDate2()
		{
			if (Dialog.ShowQuestion("Möchten Sie das eingestellte Anmeldedatum für die ganze Klasse übernehmen?", null, "Übernehmen", "Nicht übernehmen", false))
			{
				foreach (var student in this.Students)
				{
					if (student != this.Student)
					{
						student.RegistrationDate = this.RegistrationDate;
						student.Save();
					}
				}
			}
		}

		private bool CanSetAsGlobalDate2()
		{
			return Student.RegistrationDate.HasValue;
		}

		private void CallTextModuleInsertion(object parameter)
		{
			// The command parameter is expected to be a list whose second item is the target
			// TextBox; its caret position tells the selection view where the text goes.
			var p = (IList<object>)parameter;
			var t = (TextBox)p[1];
			var vm = new TextModuleSelectionViewModel(null, t.CaretIndex);
			vm.CurrentCategory = "Empfehlung";

			var view = new TextModuleSelectionView();
			Action<bool?> action = r =>
				{
					// Inserts only when the dialog was confirmed and a module is selected.
					if (r == true)
					{
						var textModule = vm.CurrentTextModule;
						if (textModule != null)
						{
							textModule.InsertIntoTextBox(t, student);

							// Only modules with no colour mark and not marked as favourite are
							// recorded as recently used.
							if (!textModule.IsYellow && !textModule.IsGreen && !textModule.IsBlue && textModule.IsViolet != true && textModule.IsRed != true && textModule.IsFavorite == false)
								RecentlyUsed.AddTextModule(textModule);
						}
					}
				};

			var window = new ChildWindow(vm, view, "Einfügen", Strings.Cancel, action);
			window.ShowModal();
		}

		private void SetTrend(object parameter)
		{
			// The computed tendency goes to Trend when the stored Term is 1, otherwise to
			// Recommendation.
			if ((int?)Setting.Get("Term") == 1)
				Trend = Tendency;
			else
				Recommendation = Tendency;
		}

		private void RaiseDateUpdateStarted()
		{
			// The handler is copied first so an unsubscribe between the null check and the call
			// cannot leave a null delegate.
			EventHandler handler = this.DataUpdatingStarted;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void RaiseDateUpdateCompleted()
		{
			EventHandler handler = this.DataUpdatingCompleted;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
