/*
 * Edits one rich-text record per student and keeps it in an encrypted file named after the
 * student's id. Picking a class fills the student list and selects the globally active student if
 * they belong to it, else the first one. Picking a student first saves the previous record and
 * stops the switch if that save fails. It then loads the new student's file into the editor and
 * records the student as globally active. Export commands make each student of the class current
 * in turn, so the editor holds that student's text, and hand each one to a callback that writes a
 * PDF or DOCX file. Load fills the class list and loads the editor and text module panel.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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
    public sealed class RecordViewModel : WorkspaceViewModel, IPersistent
    {
        #region Collections

        private readonly ObservableCollection<SchoolClass> schoolClasses;
        private readonly ObservableCollection<Student> students;

        #endregion

        #region Construction

        public RecordViewModel()
        {
            schoolClasses = new ObservableCollection<SchoolClass>();
            students = new ObservableCollection<Student>();
            SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
            Students = new ReadOnlyObservableCollection<Student>(students);

            Title = "Beratungsprotokoll";
            isRegistred = Registration.VerifyDocumentationModule();
            TextEditor = new EditorViewModel("057", true, false, false, isRegistred);
            // The editor's save request writes the current student's encrypted record rather than
            // a plain file.
            TextEditor.RequestSaveFile += OnRequestSaveFile;
            TextModulePanel = new TextModulePanelViewModel();
        }

        #endregion

        #region Event Handling

        private void OnRequestSaveFile(object sender, EventArgs e)
        {
            SaveStudent();
        }

        #endregion

        #region Data

        public ReadOnlyObservableCollection<SchoolClass> SchoolClasses { get; private set; }
        public ReadOnlyObservableCollection<Student> Students { get; private set; }

        private SchoolClass currentSchoolClass;

        public SchoolClass CurrentSchoolClass
        {
            get { return currentSchoolClass; }
            set
            {
                // set the value
                if (currentSchoolClass != value)
                {
                    currentSchoolClass = value;
                    // update the global data
                    Data.Active.SetSchoolClass(currentSchoolClass);

                    // A null class skips the repository query and takes the branch that empties
                    // the list.
                    if (currentSchoolClass != null)
                    {
                        // update the data collection
                        students.Fill(
                            Student.Repository.Where(s => s.SchoolClass == currentSchoolClass).Sort());

                        // reset the current student
                        Student student = Data.Active.Student;
                        // A remembered student is reused only if they belong to the chosen class.
                        // Otherwise the first student is selected, or none if the class is empty.
                        if (student != null &&
                            student.SchoolClass == currentSchoolClass)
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
                        // Clearing the selection still goes through the CurrentStudent setter, so
                        // the previous student's changes are saved first.
                        students.Clear();
                        CurrentStudent = null;
                    }
                    // notify UI
                    RaisePropertyChanged("CurrentSchoolClass");
                }
            }
        }

        private Student currentStudent;

        public Student CurrentStudent
        {
            get { return currentStudent; }
            set
            {
                // set the value
                if (currentStudent != value)
                {
                    // save the current student
                    if (!SaveStudent())
                    {
                        // cancel the operation
                        return;
                    }

                    // The field changes only after a successful save, so a failed save leaves the
                    // previous student selected and the editor untouched.
                    currentStudent = value;
                    // update the editor's content
                    TextEditor.CurrentStudent = currentStudent;
                    // Editor and panel receive the new student before LoadStudent fills the editor
                    // with that student's file.
                    TextModulePanel.PreviewStudent = currentStudent;
                    LoadStudent();
                    // update the global data
                    Data.Active.SetStudent(currentStudent);

                    // notify UI
                    RaisePropertyChanged("CurrentStudent");
                }
            }
        }

        public EditorViewModel TextEditor { get; private set; }
        public TextModulePanelViewModel TextModulePanel { get; private set; }

        /// <summary>
        /// Closing is never vetoed by this view model.
        /// </summary>
        public override bool CanClose
        {
            get { return true; }
        }

        #endregion

        #region UI

        private ICommand gotoPreviousStudentCommand;
        private ICommand gotoNextStudentCommand;

        #endregion

        #region Data & UI

        /// <summary>
        /// The command is created on first access and then reused from the field.
        /// </summary>
        public ICommand GotoPreviousStudentCommand
        {
            get
            {
                return gotoPreviousStudentCommand ??
                       (gotoPreviousStudentCommand = new RelayCommand(GotoPreviousStudent, CanGotoPreviousStudent));
            }
        }

        public ICommand GotoNextStudentCommand
        {
            get
            {
                return gotoNextStudentCommand ??
                       (gotoNextStudentCommand = new RelayCommand(GotoNextStudent, CanGotoNextStudent));
            }
        }

        #endregion

        public ICommand ExportCurrentSchoolClassAsPdfCommand
        {
            get
            {
                // The callback reads TextEditor.RtfText, which holds this student's text because
                // the export loop makes the student current before invoking it.
                return CreateOrGetCommand(parameter => ExportCurrentSchoolClass((directory, student) =>
                {
                    // compose the path
                    string path = Path.Combine(directory, student.GetFileName() + ".pdf");

                    // export the pdf
                    EditorViewModel.ExportToPdf(path, TextEditor.RtfText);
                }), null, "ExportCurrentSchoolClassAsPdfCommand");
            }
        }

        public ICommand ExportCurrentSchoolClassAsDocxCommand
        {
            get
            {
                // This follows the same flow as the PDF export, with a .docx extension and the
                // DOCX writer.
                return CreateOrGetCommand(parameter => ExportCurrentSchoolClass((directory, student) =>
                {
                    // compose the path
                    string path = Path.Combine(directory, student.GetFileName() + ".docx");

                    // export the docx
                    EditorViewModel.ExportToDocx(path, TextEditor.RtfText);
                }), null, "ExportCurrentSchoolClassAsDocxCommand");
            }
        }

        #region UI Logic

        private void GotoPreviousStudent(object parameter)
        {
            int index = Students.IndexOfReference(CurrentStudent);
            index--;
            // The command allows this only when the current student sits past the first position,
            // so the decrement stays in range.
            CurrentStudent = Students[index];
        }

        private bool CanGotoPreviousStudent(object parameter)
        {
            int index = Students.IndexOfReference(CurrentStudent);
            return index > 0;
        }

        private void GotoNextStudent(object parameter)
        {
            int index = Students.IndexOfReference(CurrentStudent);
            index++;
            CurrentStudent = Students[index];
        }

        private bool CanGotoNextStudent(object parameter)
        {
            int index = Students.IndexOfReference(CurrentStudent);
            // Unlike the previous-student check, this one also requires the current student to be
            // found in the list before allowing a step forward.
            return index >= 0 && index < Students.Count - 1;
        }

        #endregion

        #region Save & Load

        private bool isRegistred;

        public bool Load()
        {
            isRegistred = Registration.VerifyDocumentationModule();

            // reset the current students
            CurrentSchoolClass = null;
            // Clearing the class already empties the list and the selection. Any change of student
            // here still saves an unsaved record first.
            CurrentStudent = null;
            // fill the data collections
            schoolClasses.Fill(SchoolClass.Repository.Sort());
            // reset the current school class
            CurrentSchoolClass = Data.Active.SchoolClass ?? schoolClasses.FirstOrDefault();

            // load the text editor
            TextEditor.Load();

            TextModulePanel.Load();

            // The category is switched only when the panel offers it, so otherwise the panel keeps
            // its own selection.
            if (TextModulePanel.Categories.Contains("Beratungsprotokoll"))
            {
                TextModulePanel.CurrentCategory = "Beratungsprotokoll";
            }

            return true;
        }

        public bool Save()
        {
            // The result reflects only the student record, since the panel's save reports nothing
            // back.
            bool success = SaveStudent();
            TextModulePanel.Save();
            return success;
        }

        private void LoadStudent()
        {
            if (CurrentStudent == null)
            {
                return;
            }
            string recordsPath = GetRecordsPath(currentStudent);
            if (DiskProxy.FileExists(recordsPath))
            {
                // An existing record file replaces the editor text, and a student without one
                // starts with empty text.
                TextEditor.LoadFromEncryptedFile(recordsPath, null);
            }
            else
            {
                TextEditor.RtfText = String.Empty;
            }
        }

        /// <summary>
        /// Returns true when nothing needs writing (no student, or no changes), otherwise the
        /// result of the encrypted save. A false result makes the CurrentStudent setter cancel the
        /// switch.
        /// </summary>
        private bool SaveStudent()
        {
            if (CurrentStudent == null)
            {
                return true;
            }
            if (TextEditor.HasChanged)
            {
                string recordsPath = GetRecordsPath(currentStudent);
                return TextEditor.SaveToEncryptedFile(recordsPath, null);
            }
            return true;
        }

        #endregion

        #region IO

        public void ExportCurrentSchoolClass(Action<string, Student> export)
        {
            // An empty class returns before any dialog or progress display appears.
            if (Students.Count == 0) return;
            try
            {
                var folderDialog = new FolderBrowserDialog();
                if (folderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // Files go into a fixed subfolder of the chosen folder and then into a folder
                // named after the class. CreateDirectory creates both levels in one call.
                string selectedPath = Path.Combine(folderDialog.SelectedPath, "TLH to Go - Beratungsprotokoll");
                selectedPath = Path.Combine(selectedPath, currentSchoolClass.ClassName);
                if (!Directory.Exists(selectedPath))
                {
                    Directory.CreateDirectory(selectedPath);
                }

                MainWindow.BeginProgress("Die Beratungsprotokolle der Klasse werden gespeichert...", 0);

                // The selected student is remembered and restored after the loop, and each switch
                // saves and reloads through the setter.
                Student student = CurrentStudent;
                foreach (Student s in Students)
                {
                    // Switching saves the previous record and loads this student's file, so the
                    // callback exports this student's text.
                    CurrentStudent = s;
                    export.Invoke(selectedPath, s);
                }

                CurrentStudent = student;
            }
            catch (IOException exception)
            {
                // Only IO and access errors are logged and shown here. Other exceptions propagate
                // after the finally block.
                Event.LogException(exception, true);
                Dialog.ShowError("Die Beratungsprotokolle der Klasse konnten nicht gespeichert werden",
                    "Möglicherweise befindet sich der Ordner oder eine der Dateien noch im Zugriff durch ein anderes Programm.");
            }
            catch (UnauthorizedAccessException exception)
            {
                Event.LogException(exception, true);
                Dialog.ShowError("Die Beratungsprotokolle der Klassen konnten nicht gespeichert werden",
                    "Möglicherweise haben Sie nicht die nötigen Berechtigungen, um in dem gewählten Ordner zu speichern.");
            }
            finally
            {
                // This runs on every exit from the try block, including the return after a
                // cancelled dialog.
                MainWindow.EndProgress();
            }
        }

        /// <summary>
        /// A student with Id 42 maps to Records\42.ttgrec under Folder.DynamicData. The Records
        /// folder is created on first use, even when the path is only needed for reading.
        /// </summary>
        public static string GetRecordsPath(Student student)
        {
            string recordsDirectory = Path.Combine(Folder.DynamicData, "Records");
            if (!Directory.Exists(recordsDirectory))
            {
                Directory.CreateDirectory(recordsDirectory);
            }

            string filePath = Path.Combine(recordsDirectory, student.Id + ".ttgrec");
            return filePath;
        }

        #endregion
    }
}
