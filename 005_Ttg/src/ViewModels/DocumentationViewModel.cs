/*
 * Edits a per-student documentation text for a chosen school class, keeping each student's text in
 * its own encrypted file. Choosing a class refills the student list and selects a student.
 * Choosing a student first saves the previous student's pending edits and, only if that succeeds,
 * loads the new student's file into the editor. Load rebuilds the class list and restores the
 * active selection. Save writes the current student and the text module panel. Class export steps
 * through every student by switching CurrentStudent, so the editor holds each one's text when the
 * export delegate runs.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.IO;

namespace Jalbebex.Ttg.ViewModels
{
	public sealed class DocumentationViewModel : WorkspaceViewModel, IPersistent
	{
		private ObservableCollection<SchoolClass> schoolClasses = new ObservableCollection<SchoolClass>();
		private ObservableCollection<Student> students = new ObservableCollection<Student>();
		private bool isRegistred;
		private SchoolClass currentSchoolClass;
		private Student currentStudent;
		private ICommand gotoPreviousStudentCommand;
		private ICommand gotoNextStudentCommand;

		public DocumentationViewModel()
		{
			SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
			Students = new ReadOnlyObservableCollection<Student>(students);
			
			Title = "Dokumentation";
			
			isRegistred = Registration.VerifyDocumentationModule();

			TextEditor = new EditorViewModel("032", true, true, true, isRegistred);
			TextEditor.RequestSaveFile += OnRequestSaveFile;

			TextModulePanel = new TextModulePanelViewModel();
		}

		/// <summary>
		/// The editor's save request goes to SaveStudent, so it writes to the current student's
		/// documentation path.
		/// </summary>
		private void OnRequestSaveFile(object sender, EventArgs e)
		{
			SaveStudent();
		}

		public ReadOnlyObservableCollection<SchoolClass> SchoolClasses { get; private set; }

		public ReadOnlyObservableCollection<Student> Students { get; private set; }

		public SchoolClass CurrentSchoolClass
		{
			get => currentSchoolClass;
			set
			{
				if (currentSchoolClass != value)
				{
					currentSchoolClass = value;
					Active.SetSchoolClass(currentSchoolClass);

					if (currentSchoolClass != null)
					{
						// Only students of the new class are listed, sorted. The active student is
						// kept if he belongs to this class; otherwise the first is taken, or null
						// for an empty class.
						students.Fill(Student.Repository.Where(s => s.SchoolClass == currentSchoolClass).Sort());

						var student = Active.Student;
						if (student != null && student.SchoolClass == currentSchoolClass)
						{
							CurrentStudent = student;
						}
						else
						{
							CurrentStudent = Students.FirstOrDefault();
						}
					}
					else
					{
						students.Clear();
						CurrentStudent = null;
					}
					
					RaisePropertyChanged("CurrentSchoolClass");
				}
			}
		}

		public Student CurrentStudent
		{
			get => currentStudent;
			set
			{
				if (currentStudent != value)
				{
					// If saving the previous student's edits fails, the selection stays as it was
					// and no change is raised. ExportCurrentSchoolClass relies on this to stop.
					if (!SaveStudent())
					{
						return;
					}

					currentStudent = value;
					// Editor and preview get the new student before LoadStudent replaces the text,
					// and the active student is recorded only after loading.
					TextEditor.CurrentStudent = currentStudent;
					TextModulePanel.PreviewStudent = currentStudent;
					LoadStudent();
					Active.SetStudent(currentStudent);
					RaisePropertyChanged("CurrentStudent");
				}
			}
		}
		
		public EditorViewModel TextEditor { get; private set; }
		
		public TextModulePanelViewModel TextModulePanel { get; private set; }

		public override bool CanClose => true;

		
		/// <summary>
		/// Forwards to the editor and raises a change only when the value differs.
		/// </summary>
		public bool IsXEnabled
		{
			get => TextEditor.IsXEnabled;
			set
			{
				if (TextEditor.IsXEnabled != value)
				{
					TextEditor.IsXEnabled = value;
					RaisePropertyChanged("IsXEnabled");
				}
			}
		}

		
		public ICommand GotoPreviousStudentCommand => gotoPreviousStudentCommand ?? (
			gotoPreviousStudentCommand = new RelayCommand(GotoPreviousStudent, CanGotoPreviousStudent));

		public ICommand GotoNextStudentCommand => gotoNextStudentCommand ?? (
			gotoNextStudentCommand = new RelayCommand(GotoNextStudent, CanGotoNextStudent));
		
		/// <summary>
		/// The delegate writes the editor's RTF at call time. Because the export loop has just
		/// switched CurrentStudent, that is the text of the student passed in.
		/// </summary>
		public ICommand ExportCurrentSchoolClassAsPdfCommand => CreateOrGetCommand(
			parameter => ExportCurrentSchoolClass((directory, student) =>
			{
				EditorViewModel.ExportToPdf(Path.Combine(directory, student.GetFileName() + ".pdf"), TextEditor.RtfText);
			}), null, nameof(ExportCurrentSchoolClassAsPdfCommand));

		public ICommand ExportCurrentSchoolClassAsDocxCommand => CreateOrGetCommand(
			parameter => ExportCurrentSchoolClass((directory, student) =>
			{
				EditorViewModel.ExportToDocx(Path.Combine(directory, student.GetFileName() + ".docx"), TextEditor.RtfText);
			}), null, nameof(ExportCurrentSchoolClassAsDocxCommand));

		public bool Load()
		{
			isRegistred = Registration.VerifyDocumentationModule();
			
			// Clearing the field directly makes the following null assignments no-ops for the
			// student, so SaveStudent is not called during a reload.
			currentStudent = null;
			CurrentSchoolClass = null;
			CurrentStudent = null;
			
			schoolClasses.Clear();
			schoolClasses = null;
			SchoolClasses = null;
			// A new collection and wrapper replace the old ones, and the change notification lets
			// bindings pick up the new instance.
			schoolClasses = new ObservableCollection<SchoolClass>(SchoolClass.Repository.Sort());
			SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
			RaisePropertyChanged("SchoolClasses");

			CurrentSchoolClass = Active.SchoolClass ?? schoolClasses.FirstOrDefault();
			
			TextEditor.Load();
			
			TextModulePanel.Load();
			// The category is preselected only when it exists.
			if (TextModulePanel.Categories.Contains("Dokumentation"))
				TextModulePanel.CurrentCategory = "Dokumentation";

			return true;
		}

		public bool Save()
		{
			var success = SaveStudent();
			TextModulePanel.Save();
			return success;
		}

		void LoadStudent()
		{
			// With no student selected, the editor text is left untouched.
			if (CurrentStudent != null)
			{
				var filePath = GetDocumentationPath(currentStudent);

				if (DiskProxy.FileExists(filePath))
				{
					TextEditor.LoadFromEncryptedFile(filePath, null);
				}
				else
				{
					// A student without a file starts with empty text.
					TextEditor.RtfText = string.Empty;
				}
			}
		}

		private bool SaveStudent()
		{
			// Returns true when there is nothing to write, so navigation proceeds. Otherwise the
			// editor's save result decides.
			if (CurrentStudent != null && TextEditor.HasChanged)
			{
				var filePath = GetDocumentationPath(currentStudent);
				return TextEditor.SaveToEncryptedFile(filePath, null);
			}

			return true;
		}

		public void ExportCurrentSchoolClass(Action<string, Student> export)
		{
			// An empty class opens no dialog.
			if (Students.Count == 0)
			{
				return;
			}

			try
			{
				var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
				
				if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				{
					return;
				}

				// For a selected folder D and class 5a, the target is D/TLH to Go -
				// Dokumentation/5a. CreateDirectory creates both levels.
				var folderPath = Path.Combine(folderBrowserDialog.SelectedPath, "TLH to Go - Dokumentation");
				folderPath = Path.Combine(folderPath, CurrentSchoolClass.ClassName);

				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}

				MainWindow.BeginProgress("Die Dokumentation der Klasse wird gespeichert...", 0);
				var student = CurrentStudent;
				foreach (var item in Students)
				{
					// Assigning saves the previous student and loads this student's file into the
					// editor. If the save fails the setter keeps the old student, and the loop
					// stops.
					CurrentStudent = item;
					if (CurrentStudent != item)
					{
						break;
					}
					export(folderPath, item);
				}

				// Restores the original selection. An exception skips this step, but the finally
				// block still ends the progress display.
				CurrentStudent = student;
			}
			catch (IOException exception)
			{
				Event.LogException(exception, true);
				Dialog.ShowError("Die Dokumentation der Klasse konnte nicht gespeichert werden",
					"Möglicherweise befindet sich der Ordner oder eine der Dateien noch im Zugriff durch ein anderes Programm.", null, true, false);
			}
			catch (UnauthorizedAccessException exception)
			{
				Event.LogException(exception, true);
				Dialog.ShowError("Die Dokumentation der Klasse konnte nicht gespeichert werden",
					"Möglicherweise haben Sie nicht die nötigen Berechtigungen, um in dem gewählten Ordner zu speichern.", null, true, false);
			}
			finally
			{
				MainWindow.EndProgress();
			}
		}
		
		/// <summary>
		/// Yields DynamicData/Documentations/&lt;Id&gt;.ttgdoc and creates the folder as a side
		/// effect, for both loading and saving.
		/// </summary>
		public static string GetDocumentationPath(Student student)
		{
			var directoryPath = Path.Combine(Folder.DynamicData, "Documentations");
			
			if (!Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}

			return Path.Combine(directoryPath, student.Id.ToString() + ".ttgdoc");
		}

		private void GotoPreviousStudent(object parameter)
		{
			// The index is found by reference. This relies on CanGotoPreviousStudent having
			// confirmed there is an earlier entry.
			var index = Students.IndexOfReference(CurrentStudent);
			index--;
			CurrentStudent = Students[index];
		}

		private bool CanGotoPreviousStudent(object parameter)
		{
			var index = Students.IndexOfReference(CurrentStudent);
			// At index 0 there is no previous student.
			return index > 0;
		}

		private void GotoNextStudent(object parameter)
		{
			var index = Students.IndexOfReference(CurrentStudent);
			index++;
			CurrentStudent = Students[index];
		}

		private bool CanGotoNextStudent(object parameter)
		{
			var index = Students.IndexOfReference(CurrentStudent);

			// With three students and the current one at index 2, the test 2 < 2 fails, so the
			// command is disabled.
			return index >= 0 && index < Students.Count - 1;
		}
	}
}
