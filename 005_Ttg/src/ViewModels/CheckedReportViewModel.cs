/*
 * Edits a checkbox-style school report for one student at a time, within a school class chosen
 * from the repository. Choosing a class refills the student list and picks a student. Changing the
 * student first saves the previous student's report, then loads the new one into the shared
 * rich-text editor and updates the globally active class and student. A student's report comes
 * from their own encrypted file or, when none exists, from an RTF template whose bracketed
 * placeholders become fields. In both cases the fields are then filled with the student's data.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.IO;

namespace Jalbebex.Ttg.ViewModels {
    public sealed class CheckedReportViewModel : WorkspaceViewModel, IPersistent {
        /// <summary>
        /// The private collections are changed here, while the bindable properties expose read-only
        /// wrappers around them.
        /// </summary>
        private readonly ObservableCollection<SchoolClass> schoolClasses;
        private readonly ObservableCollection<Student> students;
        private SchoolClass currentSchoolClass;
        private Student currentStudent;

        public CheckedReportViewModel() {
            schoolClasses = new ObservableCollection<SchoolClass>();
            students = new ObservableCollection<Student>();
            SchoolClasses = new ReadOnlyObservableCollection<SchoolClass>(schoolClasses);
            Students = new ReadOnlyObservableCollection<Student>(students);
            Title = "Ankreuzzeugnis";
            // The editor is shared by all students; `CurrentStudent` swaps its content in and out
            // rather than creating a new editor per student.
            TextEditor = new EditorViewModel("037", false, false, true, true);
            // A save request from the editor saves only the current student's report file.
            TextEditor.RequestSaveFile += OnRequestSaveFile;
        }

        private void OnRequestSaveFile(object sender, EventArgs e) {
            SaveStudent();
        }

        public ReadOnlyObservableCollection<SchoolClass> SchoolClasses { get; private set; }
        public ReadOnlyObservableCollection<Student> Students { get; }
        public SchoolClass CurrentSchoolClass {
            get => currentSchoolClass;
            set {
                if (currentSchoolClass != value) {
                    currentSchoolClass = value;
                    // The active class is updated before the student list is rebuilt, so code
                    // reading `Active` during the refill already sees the new class.
                    Active.SetSchoolClass(currentSchoolClass);
                    if (currentSchoolClass != null) {
                        // Only students of this class are listed, in the order that `Sort` gives.
                        students.Fill(Student.Repository.Where(s => s.SchoolClass == currentSchoolClass).Sort());
                        Student activeStudent = Active.Student;
                        // Keeps the globally active student if they belong to this class;
                        // otherwise the first listed student is chosen, or null when the class is
                        // empty.
                        if (activeStudent != null && activeStudent.SchoolClass == currentSchoolClass) {
                            CurrentStudent = activeStudent;
                        } else {
                            CurrentStudent = Students.FirstOrDefault();
                        }
                    } else {
                        students.Clear();
                        CurrentStudent = null;
                    }

                    RaisePropertyChanged("CurrentSchoolClass");
                }
            }
        }

        public Student CurrentStudent {
            get => currentStudent;
            set {
                if (currentStudent != value) {
                    // If saving the outgoing report fails, the switch is cancelled and the old
                    // student stays current. The save has to come first because `SaveStudent`
                    // writes to the path of `currentStudent`.
                    if (!SaveStudent()) { return; }
                    currentStudent = value;
                    // The editor gets the new student before `LoadStudent` runs, so its content
                    // and its student always match.
                    TextEditor.CurrentStudent = currentStudent;
                    LoadStudent();
                    Active.SetStudent(currentStudent);
                    RaisePropertyChanged("CurrentStudent");
                }
            }
        }

        public EditorViewModel TextEditor { get; }
        public override bool CanClose { get { return true; } }

        public ICommand GotoPreviousStudentCommand {
            get { return CreateOrGetCommand(GotoPreviousStudent, CanGotoPreviousStudent, "GotoPreviousStudentCommand"); }
        }

        public ICommand GotoNextStudentCommand {
            get { return CreateOrGetCommand(GotoNextStudent, CanGotoNextStudent, "GotoNextStudentCommand"); }
        }

        public bool Load() {
            // The class list is loaded before `CurrentSchoolClass` is set, so the fallback to the
            // first class has a list to draw from.
            schoolClasses.Fill(SchoolClass.Repository.Sort());
            CurrentSchoolClass = Active.SchoolClass ?? schoolClasses.FirstOrDefault();
            TextEditor.Load();

            return true;
        }

        public bool Save() {
            // Saving the workspace saves only the current student's report; other students were
            // already saved when the selection moved away from them.
            return SaveStudent();
        }

        private void LoadStudent() {
            if (CurrentStudent != null) {
                string reportFullPath = GetCheckedReportPath(currentStudent);
                // An existing encrypted report wins; the template is used only when this student
                // has no file yet.
                if (DiskProxy.FileExists(reportFullPath)) {
                    TextEditor.LoadFromEncryptedFile(reportFullPath, null);
                } else {
                    string dynamicTemplatePath = Path.Combine(Folder.DynamicDocumentationTemplates, "Ankreuzzeugnis.rtf");
                    string dynamicTemplateContent;
                    // A template in the dynamic folder replaces the static one, which is read
                    // through `MainData` from the relative static path.
                    if (DiskProxy.FileExists(dynamicTemplatePath)) {
                        dynamicTemplateContent = File.ReadAllText(dynamicTemplatePath);
                    } else {
                        dynamicTemplateContent = MainData.LoadText(Path.Combine(RelativeFolder.StaticDocumentationTemplates, "Ankreuzzeugnis.rtf"));
                    }

                    using (var server = new RichEditDocumentServer() { RtfText = dynamicTemplateContent }) {
                        // Placeholders are turned into fields in the body and in the first-page
                        // and primary headers and footers of the first section only; later
                        // sections are left unchanged.
                        ClearFields(server.Document);

                        // First Page
                        SubDocument headerFirstPage = server.Document.Sections[0].BeginUpdateHeader(HeaderFooterType.First);
                        ClearFields(headerFirstPage);
                        server.Document.Sections[0].EndUpdateHeader(headerFirstPage);

                        // All Other Pages
                        headerFirstPage = server.Document.Sections[0].BeginUpdateHeader(HeaderFooterType.Primary);
                        ClearFields(headerFirstPage);
                        server.Document.Sections[0].EndUpdateHeader(headerFirstPage);

                        SubDocument footer = server.Document.Sections[0].BeginUpdateFooter(HeaderFooterType.First);
                        ClearFields(footer);
                        server.Document.Sections[0].EndUpdateFooter(footer);

                        footer = server.Document.Sections[0].BeginUpdateFooter(HeaderFooterType.Primary);
                        ClearFields(footer);
                        server.Document.Sections[0].EndUpdateFooter(footer);

                        TextEditor.RtfText = server.RtfText;
                    }
                }

                // This second pass runs for saved reports as well as fresh ones, so field values
                // are refreshed from the current student data on every load.
                using (var server = new RichEditDocumentServer() { RtfText = TextEditor.RtfText }) {
                    FillFields(server.Document);

                    // First Page
                    SubDocument headerFirstPage = server.Document.Sections[0].BeginUpdateHeader(HeaderFooterType.First);
                    FillFields(headerFirstPage);
                    server.Document.Sections[0].EndUpdateHeader(headerFirstPage);

                    // All Other Pages
                    headerFirstPage = server.Document.Sections[0].BeginUpdateHeader(HeaderFooterType.Primary);
                    FillFields(headerFirstPage);
                    server.Document.Sections[0].EndUpdateHeader(headerFirstPage);

                    SubDocument footer = server.Document.Sections[0].BeginUpdateFooter(HeaderFooterType.First);
                    FillFields(footer);
                    server.Document.Sections[0].EndUpdateFooter(footer);

                    footer = server.Document.Sections[0].BeginUpdateFooter(HeaderFooterType.Primary);
                    FillFields(footer);
                    server.Document.Sections[0].EndUpdateFooter(footer);

                    TextEditor.RtfText = server.RtfText;
                }
            }
        }

        private void ClearFields(SubDocument document) {
            // Matches a bracketed run that begins at a word boundary and holds letters including
            // umlauts and ß, digits, dots, slashes, hyphens, commas and whitespace. For example,
            // "[Geburtsdatum]" matches, while "[]" does not.
            var r = new System.Text.RegularExpressions.Regex(@"\[{1}\b[A-ZÄÖÜa-zäöüß0-9\.\/\-\,\s]+\]{1}");
            foreach (DocumentRange range in document.FindAll(r)) {
                // The matched bracket text becomes the field code, and "<leer>" is inserted as the
                // visible result until `FillFields` replaces it.
                Field field = document.Fields.Create(range);
                document.InsertText(field.ResultRange.Start, "<leer>");
            }
        }

        private void FillFields(SubDocument document) {
            var student = new StudentData(CurrentStudent);
            var collection = new StudentDataCollection(student);
            var memberNames = student.GetDynamicMemberNames().ToList();
            foreach (Field field in document.Fields) {
                string s = document.GetText(field.CodeRange);
                // The first and last characters of the code, the brackets, are removed, so the
                // code "[Name]" gives "Name".
                var fieldName = s.Substring(1, s.Length - 2);
                // A field is filled only when one member's display name equals the text in
                // brackets; fields with no match keep their current result.
                string propertyName = memberNames.FirstOrDefault(p => collection.GetFieldDisplayName(new string[] { p }) == fieldName);
                if (propertyName != null) {
                    object value = student[propertyName];
                    // Null values, byte arrays and images are skipped, leaving the field result as
                    // it was.
                    if (value != null && value.GetType() != typeof(byte[]) && value.GetType() != typeof(System.Drawing.Image)) {
                        string text = null;
                        if (value is DateTime) {
                            // Field names containing "zeit" get a short time and all other dates
                            // get a short date, both in the current culture.
                            text = fieldName.Contains("zeit") ? ((DateTime)value).ToShortTimeString() : ((DateTime)value).ToShortDateString();
                        }

                        if (value is decimal) {
                            // Decimals always show two decimals, so 3.5 becomes "3.50".
                            text = ((decimal)value).ToString("F2");
                        }

                        if (text == null) {
                            text = value.ToString();
                        }

                        document.Replace(field.ResultRange, text);
                    }
                }
            }
        }

        private bool SaveStudent() {
            // Nothing is written when there is no student or the editor reports no change, and
            // that case still counts as success.
            if (CurrentStudent != null && TextEditor.HasChanged) {
                string reportFullPath = GetCheckedReportPath(currentStudent);
                return TextEditor.SaveToEncryptedFile(reportFullPath, null);
            }

            return true;
        }

        public static string GetCheckedReportPath(Student student) {
            // The Reports folder is created on demand, so the returned path can be written even on
            // first use.
            string dataFolder = Path.Combine(Folder.DynamicData, "Reports");
            if (!Directory.Exists(dataFolder)) {
                Directory.CreateDirectory(dataFolder);
            }

            // Each student's report file is named after the student's Id, so two students with the
            // same Id would share one file.
            return Path.Combine(dataFolder, student.Id + ".ttgrep");
        }

        private void GotoPreviousStudent(object parameter) {
            // This relies on `CanGotoPreviousStudent` having confirmed an index above zero, so
            // stepping back stays in range.
            int index = Students.IndexOfReference(CurrentStudent);
            index--;
            CurrentStudent = Students[index];
        }

        private bool CanGotoPreviousStudent(object parameter) {
            // An index of zero or less disables the command, which covers both the first student
            // and a student who is not in the list.
            return Students.IndexOfReference(CurrentStudent) > 0;
        }

        private void GotoNextStudent(object parameter) {
            int index = Students.IndexOfReference(CurrentStudent);
            index++;
            CurrentStudent = Students[index];
        }

        private bool CanGotoNextStudent(object parameter) {
            int index = Students.IndexOfReference(CurrentStudent);
            // A negative index or the last position disables the command, so `GotoNextStudent`
            // never steps past the end of the list.
            return index >= 0 && index < Students.Count - 1;
        }
    }
}
