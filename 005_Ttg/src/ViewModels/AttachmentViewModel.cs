/*
 * Keeps a per-student certificate attachment text in a rich-text editor, stored as one encrypted
 * file per student under the dynamic data folder. Choosing a school class refills the sorted
 * student list and picks a student. Every student change first saves the editor's pending changes,
 * and a failed save cancels the switch. Loading a student either reads that student's saved file
 * or, when none exists, clears the editor and inserts the RTF template filled with the student's
 * data. Class export walks the list by switching the current student, so the editor always holds
 * the text being written out.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.IO;

using WinForms = System.Windows.Forms;

namespace Jalbebex.Ttg.ViewModels
{
    public sealed class AttachmentViewModel : WorkspaceViewModel, IPersistent
    {
        private readonly ObservableCollection<SchoolClass> schoolClasses;
        private readonly ObservableCollection<Student> students;

        private SchoolClass currentSchoolClass;
        private Student currentStudent;

        public AttachmentViewModel()
        {
            schoolClasses = new ObservableCollection<SchoolClass>();
            students = new ObservableCollection<Student>();
            SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
            Students = new ReadOnlyObservableCollection<Student>(students);

            Title = "Anhang zum Zeugnis";
            TextEditor = new EditorViewModel("057", true, false, false, true);
            // The editor's own save request is routed to SaveStudent, so saving from the editor
            // writes the current student's encrypted attachment file.
            TextEditor.RequestSaveFile += OnRequestSaveFile;
            TextModulePanel = new TextModulePanelViewModel();
        }

        private void OnRequestSaveFile(object sender, EventArgs e)
        {
            // The success flag returned by SaveStudent is not used here.
            SaveStudent();
        }

        public ReadOnlyObservableCollection<SchoolClass> SchoolClasses { get; private set; }

        public ReadOnlyObservableCollection<Student> Students { get; private set; }

        public SchoolClass CurrentSchoolClass
        {
            get
            {
                return currentSchoolClass;
            }
            set
            {
                if (!ReferenceEquals(currentSchoolClass, value))
                {
                    currentSchoolClass = value;
                    Data.Active.SetSchoolClass(currentSchoolClass);

                    if (currentSchoolClass != null)
                    {
                        // The list is refilled before a student is chosen, because the fallback
                        // below reads Students, the read-only view over this list; for a class
                        // without students FirstOrDefault yields null, so CurrentStudent becomes
                        // null.
                        students.Fill(Student.Repository.Where(s => ReferenceEquals(s.SchoolClass, currentSchoolClass)).Sort());

                        // An active student who belongs to this class stays selected; otherwise
                        // the first student in sorted order is taken.
                        Student activeStudent = Data.Active.Student;
                        if (activeStudent != null && ReferenceEquals(activeStudent.SchoolClass, currentSchoolClass))
                        {
                            CurrentStudent = activeStudent;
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
            get
            {
                return currentStudent;
            }
            set
            {
                if (!ReferenceEquals(currentStudent, value))
                {
                    // Pending edits of the outgoing student are saved before anything changes; if
                    // saving fails the setter returns early, the old student stays selected and no
                    // change notification is raised.
                    if (!SaveStudent())
                    {
                        return;
                    }
                    currentStudent = value;
                    // The editor and the text-module panel are pointed at the new student before
                    // its text is loaded into the editor.
                    TextEditor.CurrentStudent = currentStudent;
                    TextModulePanel.PreviewStudent = currentStudent;
                    LoadStudent();
                    Data.Active.SetStudent(currentStudent);
                    RaisePropertyChanged("CurrentStudent");
                }
            }
        }

        public EditorViewModel TextEditor { get; private set; }

        public TextModulePanelViewModel TextModulePanel { get; private set; }

        public override bool CanClose
        {
            get
            {
                return true;
            }
        }

        private ICommand gotoPreviousStudentCommand;
        public ICommand GotoPreviousStudentCommand
        {
            get { return gotoPreviousStudentCommand ?? (gotoPreviousStudentCommand = new RelayCommand(GotoPreviousStudent, CanGotoPreviousStudent)); }
        }

        private ICommand gotoNextStudentCommand;
        public ICommand GotoNextStudentCommand
        {
            get { return gotoNextStudentCommand ?? (gotoNextStudentCommand = new RelayCommand(GotoNextStudent, CanGotoNextStudent)); }
        }

        public ICommand ExportCurrentSchoolClassAsPdfCommand
        {
            get
            {
                return CreateOrGetCommand(parameter =>
                {
                    // The callback runs once per student after ExportCurrentSchoolClass has made
                    // that student current, so TextEditor.RtfText is that student's text; the file
                    // is named by GetFileName plus ".pdf".
                    ExportCurrentSchoolClass((directory, student) =>
                    {
                        string fileName = student.GetFileName();
                        EditorViewModel.ExportToPdf(Path.Combine(directory, fileName + ".pdf"), TextEditor.RtfText);
                    });
                });
            }
        }

        public ICommand ExportCurrentSchoolClassAsDocxCommand
        {
            get
            {
                return CreateOrGetCommand(parameter =>
                {
                    // Same flow as the PDF export, written as ".docx".
                    ExportCurrentSchoolClass((directory, student) =>
                    {
                        string fileName = student.GetFileName();
                        EditorViewModel.ExportToDocx(Path.Combine(directory, fileName + ".docx"), TextEditor.RtfText);
                    });
                });
            }
        }

        public bool Load()
        {
            // The template is put in place before the editor loads, so InsertTemplate can find it
            // for students without a saved file.
            CopyTemplate();

            // The field is cleared directly so the setter calls that follow see no current
            // student: they skip saving the previous student's edits and loading, and only reset
            // the class and the student list.
            currentStudent = null;
            CurrentSchoolClass = null;
            CurrentStudent = null;

            TextEditor.Load();
            TextModulePanel.Load();

            // No class is selected here; only the class list is refilled in sorted order, so the
            // student list stays empty until a class is chosen.
            schoolClasses.Fill(SchoolClass.Repository.Sort());

            // The text-module category prefers "Anhang zum Zeugnis", then "DaZ"; if neither exists
            // the panel's current category is left as it is.
            if (TextModulePanel.Categories.Contains("Anhang zum Zeugnis"))
            {
                TextModulePanel.CurrentCategory = "Anhang zum Zeugnis";
            }
            else if (TextModulePanel.Categories.Contains("DaZ"))
            {
                TextModulePanel.CurrentCategory = "DaZ";
            }

            return true;
        }

        private void CopyTemplate()
        {
            string template = Path.Combine(Folder.DynamicDocumentationTemplates, "Anhang zum Zeugnis.rtf");
            string staticTemplate = Path.Combine(RelativeFolder.StaticDocumentationTemplates, "Anhang zum Zeugnis.rtf");

            // Seeds the editable template from the static one only when no editable copy exists
            // yet, so an existing copy in the dynamic folder is not replaced by this method; if
            // the static template is missing too, nothing happens.
            if (!File.Exists(template) && MainData.FileExists(staticTemplate))
            {
                MainData.CopyFile(staticTemplate, template, true);
            }
        }

        private void InsertTemplate()
        {
            string template = Path.Combine(Folder.DynamicDocumentationTemplates, "Anhang zum Zeugnis.rtf");
            // The report is loaded for the current student and its fields go to InsertFile
            // together with StudentData and the template path; this runs only from LoadStudent
            // when no saved attachment exists.
            AttachmentReport report = new AttachmentReport();
            report.Load(CurrentStudent);

            TextEditor.InsertFile(template, new StudentData(CurrentStudent), false, false, report.Fields);
        }

        public bool Save()
        {
            // The text modules are saved even if the student's save failed; the return value
            // reflects only the student's save.
            bool ok = SaveStudent();
            TextModulePanel.Save();
            return ok;
        }

        private void LoadStudent()
        {
            // With no student nothing is loaded and the editor keeps whatever it holds.
            if (CurrentStudent == null)
            {
                return;
            }
            string savePath = GetAttachmentsPath(currentStudent);
            if (DiskProxy.FileExists(savePath))
            {
                // A saved attachment is loaded from its encrypted file; without one the editor is
                // emptied first so the template lands in a blank document, not in the previous
                // student's text.
                TextEditor.LoadFromEncryptedFile(savePath, null);
            }
            else
            {
                TextEditor.RtfText = string.Empty;
                InsertTemplate();
            }
        }

        private bool SaveStudent()
        {
            // Nothing is written when there is no student or the editor reports no change, and
            // true is returned so the CurrentStudent setter goes ahead; otherwise the result of
            // the encrypted save decides.
            if (CurrentStudent != null && TextEditor.HasChanged)
            {
                string savePath = GetAttachmentsPath(currentStudent);
                return TextEditor.SaveToEncryptedFile(savePath, null);
            }
            return true;
        }

        public void ExportCurrentSchoolClass(Action<string, Student> export)
        {
            // An empty student list ends the export before the folder dialog is shown.
            if (Students.Count == 0)
            {
                return;
            }

            try
            {
                WinForms.FolderBrowserDialog dialog = new WinForms.FolderBrowserDialog();
                if (dialog.ShowDialog() != WinForms.DialogResult.OK)
                {
                    return;
                }

                // The target is the chosen folder, then a fixed subfolder, then one per class
                // name, e.g. <chosen>\TLH to Go - Anhang zum Zeugnis\4a; CreateDirectory also
                // creates the missing fixed subfolder.
                string directory = Path.Combine(dialog.SelectedPath, "TLH to Go - Anhang zum Zeugnis");
                directory = Path.Combine(directory, CurrentSchoolClass.ClassName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                MainWindow.BeginProgress("Die Anhänge der Klasse werden gespeichert...");

                // The selection before the export is kept so it can be restored after all students
                // are written.
                Student currentStudent = CurrentStudent;
                foreach (Student student in Students)
                {
                    // Switching the current student saves the previous student's edits and loads
                    // this student's text into the editor for the export callback; if the switch
                    // is refused because saving failed, the loop stops and the remaining students
                    // are not exported.
                    CurrentStudent = student;
                    if (!ReferenceEquals(CurrentStudent, student))
                    {
                        break;
                    }
                    export(directory, student);
                }
                CurrentStudent = currentStudent;
            }
            catch (IOException ex)
            {
                Event.LogException(ex, true);
                Dialog.ShowError("Die Anhänge der Klasse konnten nicht gespeichert werden", "Möglicherweise befindet sich der Ordner oder eine der Dateien noch im Zugriff durch ein anderes Programm.");
            }
            catch (UnauthorizedAccessException ex)
            {
                Event.LogException(ex, true);
                Dialog.ShowError("Die Anhänge der Klassen konnten nicht gespeichert werden", "Möglicherweise haben Sie nicht die nötigen Berechtigungen, um in dem gewählten Ordner zu speichern.");
            }
            finally
            {
                MainWindow.EndProgress();
            }
        }

        /// <summary>
        /// Needs no instance; the Attachments folder is created on demand on each call, and the
        /// file name is the student's Id plus ".ttgav2", e.g. Id 42 gives Attachments\42.ttgav2.
        /// </summary>
        public static string GetAttachmentsPath(Student student)
        {
            string directory = Path.Combine(Folder.DynamicData, "Attachments");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return Path.Combine(directory, student.Id + ".ttgav2");
        }

        private void GotoPreviousStudent(object parameter)
        {
            // Only reached when CanGotoPreviousStudent allowed it, so the current index is at
            // least 1 and index - 1 is valid.
            int index = Students.IndexOfReference(CurrentStudent);
            index--;
            CurrentStudent = Students[index];
        }

        private bool CanGotoPreviousStudent(object parameter)
        {
            // Matching is by reference; true only from the second entry onward.
            return Students.IndexOfReference(CurrentStudent) > 0;
        }

        private void GotoNextStudent(object parameter)
        {
            int index = Students.IndexOfReference(CurrentStudent);
            index++;
            CurrentStudent = Students[index];
        }

        private bool CanGotoNextStudent(object parameter)
        {
            // For three students, indexes 0 and 1 allow moving on but index 2 does not, because 2
            // < 3 - 1 fails; the index >= 0 check rules out a negative index.
            int index = Students.IndexOfReference(CurrentStudent);
            return index >= 0 && index < Students.Count - 1;
        }
    }
}
