/*
 * Combines a student selection and a subject selection into one dialog step. The subject list
 * follows the class year of the selected school class. Persistence covers only the subject
 * selection.
 */
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using System.Linq;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	public sealed class StudentPrepressViewModel : ViewModelBase, IProceedControl, IPersistent
	{
		/******************************************************************/

		public StudentPrepressViewModel(bool showJudgements = false)
		{
			StudentSelection = new StudentSelectionViewModel();
			// Before any class is selected, the subject list uses class year 4.
			SubjectSelection = new SubjectSelectionViewModel(
				StudentSelection.SelectedSchoolClass == null ? 4 : StudentSelection.SelectedSchoolClass.ClassYear.Value,
				onlyEnabledSubjects: true,
				showGrades: true);

			StudentSelection.PropertyChanged += (s, a) =>
			{
				// Clearing the class selection keeps the previous class year, because only a
				// non-null class updates it.
				if(a.PropertyName == "SelectedSchoolClass" && StudentSelection.SelectedSchoolClass != null)
				{
					SubjectSelection.ClassYear = StudentSelection.SelectedSchoolClass.ClassYear.Value;
				}
			};

			ShowJudgements = showJudgements;
		}

		/******************************************************************/

		public StudentSelectionViewModel StudentSelection { get; private set; }
		public SubjectSelectionViewModel SubjectSelection { get; private set; }
		public bool ShowJudgements { get; private set; }

		/******************************************************************/

		public bool CanProceed
		{
			get
			{
				// At least one student must be selected; subjects are required only when
				// judgements are shown.
				if(StudentSelection.Students.Any(s => s.IsSelected))
				{
					if(ShowJudgements)
					{
						return SubjectSelection.Subjects.Any(s => s.IsSelected);
					}
					return true;
				}
				return false;
			}
		}
		
		/******************************************************************/

		public bool Proceed()
		{
			return true;
		}

		/// <summary>
		/// Only the subject selection is loaded and saved; the student choice is not persisted
		/// here.
		/// </summary>
		public bool Load()
		{
			return SubjectSelection.Load();
		}

		public bool Save()
		{
			return SubjectSelection.Save();
		}

		/******************************************************************/
	}
}
