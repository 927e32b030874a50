/*
 * Lets the user pick a school class and subject, select students, and write one text to assign to
 * each selected student's rating in that subject, or to all of their visible grade or judgement
 * ratings through wildcard subjects. Setting the class rebuilds the subject and student lists, and
 * choosing a grade subject switches to Override mode. Assigning creates an emergency backup on the
 * first run, keeps one data connection open for the whole student loop, and evaluates the text per
 * student. A second command opens a text module picker and inserts the chosen module at the caret
 * of a passed TextBox.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Rescue;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.ViewModels
{
	public sealed class TextPresettingViewModel : ViewModelBase
	{
		private readonly ObservableCollection<SelectableObject<Student>> students;
		private readonly ObservableCollection<Subject> subjects;
		private SchoolClass currentSchoolClass;
		private Subject currentSubject;
		private TextPresettingMode mode;
		private string text;
		private ICommand changeStudentSelectionCommand;
		private ICommand assignTextCommand;
		private ICommand callTextModuleInsertionCommand;
		/// <summary>
		/// Keeps the emergency backup in AssignText to the first assignment that reaches it in this
		/// view model instance.
		/// </summary>
		private bool isBackupCreated;

		public TextPresettingViewModel()
		{
			SchoolClasses = new ReadOnlyCollection<SchoolClass>(SchoolClass.Repository.Sort().ToList());
			subjects = new ObservableCollection<Subject>();
			Subjects = new ReadOnlyObservableCollection<Subject>(subjects);
			students = new ObservableCollection<SelectableObject<Student>>();
			Students = new ReadOnlyObservableCollection<SelectableObject<Student>>(students);
			Mode = TextPresettingMode.Append;
			// Going through the property setter fills the subjects and students; with no classes
			// at all it stays null and both lists stay empty.
			CurrentSchoolClass = Data.Active.SchoolClass ?? SchoolClasses.FirstOrDefault();
			Text = string.Empty;
		}

		public ReadOnlyCollection<SchoolClass> SchoolClasses { get; private set; }
		public ReadOnlyObservableCollection<Subject> Subjects { get; private set; }
		public ReadOnlyObservableCollection<SelectableObject<Student>> Students { get; private set; }
		public ObservableCollection<TextModule> FavoriteTextModules { get; private set; }

		public SchoolClass CurrentSchoolClass
		{
			get { return currentSchoolClass; }
			set
			{
				if (currentSchoolClass != value)
				{
					currentSchoolClass = value;
					RaisePropertyChanged(nameof(CurrentSchoolClass));
					subjects.Clear();
					if (currentSchoolClass != null)
					{
						// A subject is offered if it is visible for the class year or has any tag.
						List<Subject> validSubjects = Subject.Repository
							.Where(s => s.GetVisibility(currentSchoolClass.ClassYear) || s.HasAnyTag)
							.ToList();
						// Wildcards are inserted at index 0 after the reverse sort, so
						// AllJudgements ends up first, then AllGrades, then the subjects; a
						// subject whose IsGrade is null adds neither wildcard.
						subjects.Fill(validSubjects.SortReverse().ToList());
						if (validSubjects.Any(s => s.IsGrade == true)) subjects.Insert(0, Wildcard.AllGrades);
						if (validSubjects.Any(s => s.IsGrade == false)) subjects.Insert(0, Wildcard.AllJudgements);
					}
					// Every student of the class starts selected.
					students.Fill(Student.Repository.Where(s => s.SchoolClass == currentSchoolClass).Sort().Select(s => new SelectableObject<Student>(s, true)));
				}
			}
		}

		public Subject CurrentSubject
		{
			get { return currentSubject; }
			set
			{
				if (currentSubject != value)
				{
					currentSubject = value;
					RaisePropertyChanged(nameof(CurrentSubject));
					if (currentSubject != null)
					{
						// Only grade subjects force Override; choosing another subject afterwards
						// leaves the mode as it is.
						if (currentSubject.IsGrade == true) Mode = TextPresettingMode.Override;
					}
				}
			}
		}

		public TextPresettingMode Mode
		{
			get { return mode; }
			set
			{
				if (mode != value)
				{
					mode = value;
					RaisePropertyChanged(nameof(Mode));
				}
			}
		}

		public string Text
		{
			get { return text; }
			set
			{
				if (text != value)
				{
					text = value;
					RaisePropertyChanged(nameof(Text));
				}
			}
		}

		public ICommand ChangeStudentSelectionCommand => changeStudentSelectionCommand ?? (changeStudentSelectionCommand = new RelayCommand(ChangeStudentSelection, CanChangeStudentSelection));
		public ICommand AssignTextCommand => assignTextCommand ?? (assignTextCommand = new RelayCommand(AssignText, CanAssignText));
		public ICommand CallTextModuleInsertionCommand => callTextModuleInsertionCommand ?? (callTextModuleInsertionCommand = new RelayCommand(CallTextModuleInsertion, CanCallTextModuleInsertion, "Textbausteine einfügen"));

		private void ChangeStudentSelection(object parameter)
		{
			// The parameter is compared as text, so true or "True" selects everyone and any other
			// value deselects; the CanExecute check only allows "True" or "False".
			bool isSelected = parameter.ToString() == bool.TrueString;
			foreach (SelectableObject<Student> selectableStudent in Students) { selectableStudent.IsSelected = isSelected; }
		}

		private bool CanChangeStudentSelection(object parameter) => Students.Count > 0 && parameter != null && (parameter.ToString() == bool.TrueString || parameter.ToString() == bool.FalseString);

		private void AssignText(object parameter)
		{
			if (CurrentSubject == Wildcard.AllJudgements || CurrentSubject == Wildcard.AllGrades)
			{
				if (!Dialog.ShowQuestion($"Möchten Sie diesen Text allen {(CurrentSubject == Wildcard.AllJudgements ? "Beurteilungsfächern" : "Notenfächern")} zuweisen?", null, "Zuweisen", "Nicht zuweisen")) return;
			}
			IList<Student> selectedStudents = Students.Where(s => s.IsSelected).Select(s => s.Object).ToList();
			// Returning here comes before the backup, so a run with no selected students does not
			// count as the first assignment.
			if (selectedStudents.Count == 0) return;
			if (!isBackupCreated)
			{
				Backup.CreateEmergencyBackup(true);
				isBackupCreated = true;
			}
			using (WaitDialog dialog = new WaitDialog("Textzuweisung", "Der angegebene Text wird für alle gewählten Schüler zugewiesen...", false))
			{
				dialog.MaxValue = selectedStudents.Count;
				dialog.RestoreCursor();
				try
				{
					// The connection is closed in the finally block, also when an early return or
					// an exception leaves the loop.
					DataAccessManager.Provider.OpenConnection(true);
					foreach (Student student in selectedStudents)
					{
						/* get list of ratings to which the text should be assigned */
						List<Rating> ratings = new List<Rating>();
						// For a wildcard this gathers the student's visible ratings of that kind;
						// if there are none, it falls back to a lookup by CurrentSubject, and a
						// null result is skipped below.
						if (CurrentSubject == Wildcard.AllGrades) ratings.AddRange(student.Ratings.Where(r => r.Subject.IsGrade == true && r.IsVisible));
						if (CurrentSubject == Wildcard.AllJudgements) ratings.AddRange(student.Ratings.Where(r => r.Subject.IsGrade == false && r.IsVisible));
						if (ratings.Count == 0) ratings.Add(Rating.Repository.FirstOrDefault(r => r.Student == student && r.Subject == CurrentSubject));

						// If evaluation fails for one student the whole run stops, while ratings
						// already saved for earlier students keep their new text.
						string text = Text.Evaluate(student, out bool exceptionOccurred, true);
						if (exceptionOccurred) return;
						foreach (Rating rating in ratings)
						{
							if (rating != null)
							{
								string previous = rating.Current;
								string content = text;
								if (content == null) return;
								// Append example: "Gut" plus "Fleißig" gives "Gut Fleißig", and
								// "Gut " gives "Gut Fleißig" with no extra space; Insert puts the
								// text in front in the same way, and Override or a blank previous
								// value replaces it.
								if (Mode == TextPresettingMode.Append && !string.IsNullOrWhiteSpace(previous)) rating.Current = previous + (char.IsWhiteSpace(previous[previous.Length - 1]) ? string.Empty : " ") + content;
								else if (Mode == TextPresettingMode.Insert && !string.IsNullOrWhiteSpace(previous)) rating.Current = content + (char.IsWhiteSpace(previous[0]) ? string.Empty : " ") + previous;
								else rating.Current = content;
								rating.Save();
							}
						}
						dialog.Value++;
					}
				}
				finally { DataAccessManager.Provider.CloseConnection(); }
			}
		}

		/// <summary>
		/// Append and Insert need a non-blank text, while Override accepts an empty one and then
		/// clears the ratings.
		/// </summary>
		private bool CanAssignText(object parameter) => Students.Any(s => s.IsSelected) && CurrentSubject != null && (Mode != TextPresettingMode.Append || !string.IsNullOrWhiteSpace(Text)) && (Mode != TextPresettingMode.Insert || !string.IsNullOrWhiteSpace(Text));

		private void CallTextModuleInsertion(object parameter)
		{
			// The cast depends on CanCallTextModuleInsertion having allowed only a TextBox.
			TextBox textBox = (TextBox)parameter;
			TextModuleSelectionViewModel viewModel = CurrentSubject != null ? new TextModuleSelectionViewModel(CurrentSubject) : new TextModuleSelectionViewModel();
			TextModuleSelectionView view = new TextModuleSelectionView();
			new ChildWindow(viewModel, view, "Einfügen", Strings.Cancel, result =>
			{
				if (result == true)
				{
					TextModule textModule = viewModel.CurrentTextModule;
					if (textModule != null)
					{
						string previousText = textBox.Text;
						string newText = textModule.Text ?? string.Empty;
						int startIndex = textBox.CaretIndex;
						// A blank box is replaced as a whole and this returns before the recently
						// used list is updated.
						if (string.IsNullOrWhiteSpace(previousText)) 
						{
							textBox.Text = newText;
							textBox.Focus();
							textBox.CaretIndex = newText.Length;
							return;
						}
						// Spaces are added only where needed: with the caret in "ab|cd", inserting
						// "X" gives "ab X cd".
						if (startIndex > 0 && !char.IsWhiteSpace(previousText[startIndex - 1])) newText = " " + newText;
						if (startIndex < previousText.Length)
						{
							if (!char.IsWhiteSpace(previousText[startIndex])) newText += " ";
						}
						// SelectedText replaces any current selection, and the caret is placed
						// after the inserted text, counted from the old caret position.
						textBox.SelectedText = newText;
						textBox.Focus();
						textBox.CaretIndex = startIndex + newText.Length;
						// Only modules with no colour flag and an IsFavorite of exactly false are
						// recorded as recently used.
						if (!textModule.IsYellow && !textModule.IsGreen && !textModule.IsBlue && !textModule.IsViolet && !textModule.IsRed && textModule.IsFavorite == false) RecentlyUsed.AddTextModule(textModule);
					}
				}
			}).ShowModal();
		}

		private static bool CanCallTextModuleInsertion(object parameter) => parameter is TextBox;
	}
}
