/*
 * Presents one student's ratings and report data as a bindable row, in which each rated subject
 * appears as an extra dynamic member named after the subject. Reads and writes of those members,
 * of the string indexer and of the fixed properties all go straight through to the wrapped Student
 * and its ratings. The property setters raise PropertyChanged only when the value actually
 * changes. Nothing reaches storage until Save, which persists changed ratings and then the
 * student. The school-type limits and the class year and term are read once in the constructor and
 * then used by Tendency.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.BusinessLogicLayer.VirtualModels
{
	public class StudentGrades : DynamicObject, INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// Average limits above which Tendency names the lower school types; they are read from
		/// settings and default to 3.0 and 2.0.
		/// </summary>
		private readonly decimal intermediateSchoolLimit;
		private readonly decimal grammarSchoolLimit;

		#endregion

		#region Constructors

		public StudentGrades([NotNull] Student student, bool isGradeView)
		{
			Release.Validate<ArgumentNullException>(student != null);

			Student = student;

			// Setting.Get returns a boxed decimal or null, and null falls back to the default.
			intermediateSchoolLimit = (decimal?)Setting.Get("IntermediateSchoolLimit") ?? 3.0M;
			grammarSchoolLimit = (decimal?)Setting.Get("GrammarSchoolLimit") ?? 2.0M;

			// Fixed at construction, so a later change to the student's class does not reach
			// Tendency.
			ClassYear = student.SchoolClass.GetClassYear();
			ClassTerm = student.SchoolClass.GetClassTerm();
		}

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		public Student Student { get; private set; }

		/// <summary>
		/// Protected setters let derived views change the year and term that Tendency averages
		/// over.
		/// </summary>
		public int ClassYear { get; protected set; }

		public int ClassTerm { get; protected set; }

		public string StudentName => $"{LastName}, {FirstName}";

		public string ProperName => Student.ProperName;

		public string ClassName => Student.SchoolClass.ClassName;

		public string LastName => Student.LastName;

		public string FirstName => Student.FirstName;

		public string Gender => Student.Gender;

		public virtual string WorkHabits
		{
			get
			{
				// Matched by subject Title, while the indexer and the dynamic members match by
				// subject Name.
				var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Title == "Arbeitsverhalten");

				if(rating != null)
				{
					return LetterConverter.GetLetter(rating.Current);
				}

				return string.Empty;
			}
		}

		public virtual string SocialHabits
		{
			get
			{
				var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Title == "Sozialverhalten");

				if(rating != null)
				{
					return LetterConverter.GetLetter(rating.Current);
				}

				return string.Empty;
			}
		}



        public string ReadableTags => Student.ReadableTags;

        public virtual bool IsHistory => false;

        public virtual string Absence
		{
			get => Student.GetAbsence();
			set
			{
				// Compares against the current stored value, so writing the same text neither
				// touches the student nor raises an event.
				if(Absence != value)
				{
					Student.SetAbsence(value);
					OnPropertyChanged(nameof(Absence));
				}
			}
		}

		public virtual string AbsenceWithoutExcuse
		{
			get => Student.GetAbsenceWithoutExcuse();
			set
			{
				if(AbsenceWithoutExcuse != value)
				{
					Student.SetAbsenceWithoutExcuse(value);
					OnPropertyChanged(nameof(AbsenceWithoutExcuse));
				}
			}
		}

		public virtual string Delay
		{
			get => Student.GetDelay();
			set
			{
				if(Delay != value)
				{
					Student.SetDelay(value);
					OnPropertyChanged(nameof(Delay));
				}
			}
		}

		public string Tendency
		{
			get
			{
				// With the default limits, 3.4 gives Hauptschule, and 2.5 or exactly 3.0 gives
				// Realschule. Likewise 1.8 or exactly 2.0 gives Gymnasium, since every comparison
				// is strict. An average of 0 or below gives an empty string.
				var value = Student.GetWeightedAverage(ClassYear, ClassTerm);

				if(value > intermediateSchoolLimit)
				{
					return "Hauptschule";
				}

				if(value > grammarSchoolLimit)
				{
					return "Realschule";
				}

				if(value > 0.0M)
				{
					return "Gymnasium";
				}

				return string.Empty;
			}
		}


        public string Trend
		{
			get { return Student.Trend; }
			set
			{
				if(Student.Trend != value)
				{
					Student.Trend = value;
					OnPropertyChanged(nameof(Trend));
				}
			}
		}

		public string Request
		{
			get { return Student.Request; }
			set
			{
				if(Student.Request != value)
				{
					Student.Request = value;
					OnPropertyChanged(nameof(Request));
				}
			}
		}

		public string Recommendation
		{
			get { return Student.Recommendation; }
			set
			{
				if(Student.Recommendation != value)
				{
					Student.Recommendation = value;
					OnPropertyChanged(nameof(Recommendation));
				}
			}
		}

		public string Decision
		{
			get { return Student.Decision; }
			set
			{
				if(Student.Decision != value)
				{
					Student.Decision = value;
					OnPropertyChanged(nameof(Decision));
				}
			}
		}

		public DateTime? ReleaseDate
		{
			get { return Student.ReleaseDate; }
			set
			{
				// Nullable comparison: two nulls count as equal, so clearing an already empty date
				// raises no event.
				var a = Student.ReleaseDate;
				var b = value;
				if(a != b)
				{
					Student.ReleaseDate = value;
					OnPropertyChanged(nameof(ReleaseDate));
				}
			}
		}

		public DateTime? ExitDate
		{
			get { return Student.ExitDate; }
			set
			{
				var a = Student.ExitDate;
				var b = value;
				if(a != b)
				{
					Student.ExitDate = value;
					OnPropertyChanged(nameof(ExitDate));
				}
			}
		}

		public string Tags => Student.Tags;

		#endregion

		#region Methods

		/// <summary>
		/// Same lookup as the dynamic members, for callers that hold the subject name in a string.
		/// </summary>
		public virtual string this[string subjectName]
		{
			get
			{
				Release.Validate<ArgumentNullException>(subjectName != null);

				var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Name == subjectName);

				// An unknown subject reads as null, and the setter below ignores it without
				// raising an event.
				if(rating == null)
				{
					return null;
				}

				return rating.Current;
			}
			set
			{
				Release.Validate<ArgumentNullException>(subjectName != null);

				var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Name == subjectName);

				if(rating != null)
				{
					// Unlike the properties above, the value is assigned and announced even when
					// it equals the old one.
					rating.Current = value;
					OnPropertyChanged(subjectName);
				}
			}
		}

		public void Save()
		{
			// Ratings are saved before the student, and each object only when it has unsaved
			// changes.
			foreach(var rating in Student.Ratings)
			{
				if(rating.HasChanged)
				{
					rating.Save();
				}
			}

			if(Student.HasChanged)
			{
				Student.Save();
			}
		}

		#region Dynamic Object

		public override IEnumerable<string> GetDynamicMemberNames()
		{
			// Copied to a list so the names are a snapshot of the ratings at call time.
			return Student.Ratings.Select(r => r.Subject.Name).ToList();
		}

		/// <summary>
		/// Returning false for an unknown name lets the dynamic binder report a missing member.
		/// </summary>
		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Name == binder.Name);

			if(rating != null)
			{
				result = rating.Current;

				return true;
			}

			result = default;

			return false;
		}

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			var rating = Student.Ratings.FirstOrDefault(r => r.Subject.Name == binder.Name);

			if(rating != null)
			{
				// The value must be a string or null; any other type throws InvalidCastException
				// here.
				rating.Current = (string)value;
				// The event carries the subject name, which is also the dynamic member name.
				OnPropertyChanged(binder.Name);

				return true;
			}

			return false;
		}

		#endregion

		protected void OnPropertyChanged(string propertyName)
		{
			// Does nothing when no handler is subscribed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
