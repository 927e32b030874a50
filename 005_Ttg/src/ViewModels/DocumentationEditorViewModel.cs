/*
 * Opens a template file in a text editor and offers student data field names that can be dropped
 * into it as bracketed placeholders. The constructor loads the template and routes the editor's
 * save request back to the same path. It also builds the sorted field list from the properties of
 * one sample student record. Disposing detaches that save handler and releases the editor view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.IO;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.ViewModels
{
    public sealed class DocumentationEditorViewModel : ViewModelBase, IDisposable
    {
        private bool isDisposed;
        private string selectedField;
        private ICommand insertFieldCommand;

        public DocumentationEditorViewModel(string templatePath)
        {
            // The template must already exist on disk, and this guard runs before any editor is
            // created.
            Release.Require<FileNotFoundException>(DiskProxy.FileExists(templatePath));

            TemplatePath = templatePath;

            TextEditor = new EditorViewModel("038", false, false, true, true);
            TextEditor.LoadFromFile(TemplatePath);
            TextEditor.RequestSaveFile += OnRequestSaveFile;
            TextEditorView = new EditorView {DataContext = TextEditor};

            // This throwaway record with an empty class exists only so the collection can report
            // its item properties. Its values are never shown.
            StudentData studentData = new StudentData(new Student(new SchoolClass {LastPromotion = 0}), null, null, null,
                Schools.IsPrimarySchoolLowerSaxony, null, false);
            var collection = new StudentDataCollection(new[] {studentData});
            var properties = collection.GetItemProperties(null);
            Fields = new List<string>();
            foreach (System.ComponentModel.PropertyDescriptor property in properties)
            {
                string columnHeader = collection.GetFieldDisplayName(new[] { property.Name });
                // These two display names are left out of the insertable fields.
                if (columnHeader == "UnderlyingModel" || columnHeader == "Schülerbild")
                {
                    continue;
                }
                Fields.Add(columnHeader);
            }
            // The default string comparer sorts the list alphabetically rather than in property
            // order.
            Fields.Sort();
        }

        public string TemplatePath { get; private set; }

        public EditorViewModel TextEditor { get; private set; }

        public EditorView TextEditorView { get; private set; }

        public List<string> Fields { get; private set; }

        public string SelectedField
        {
            get { return selectedField; }
            set
            {
                if (selectedField != value)
                {
                    selectedField = value;
                    RaisePropertyChanged("SelectedField");
                }
            }
        }

        public ICommand InsertFieldCommand
        {
            get { return insertFieldCommand ?? (insertFieldCommand = new RelayCommand(InsertField, CanInsertField)); }
        }

        #region IDisposable

        public void Dispose()
        {
            // A second call returns here, because the flag is set only at the end of the cleanup.
            if (isDisposed)
            {
                return;
            }
            TextEditorView.Dispose();
            TextEditorView = null;

            // Unsubscribing stops the editor from holding a reference back to this view model.
            TextEditor.RequestSaveFile -= OnRequestSaveFile;
            TextEditor = null;

            // The second collection reclaims objects whose finalizers ran during the wait.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            isDisposed = true;
        }

        #endregion

        #region UI

        private void InsertField(object parameter)
        {
            // A selected field "Name" becomes "[Name]".
            string fieldName = String.Format("[{0}]", SelectedField);
            TextEditor.InsertText(fieldName, false);
        }

        private bool CanInsertField(object parameter)
        {
            // The command stays disabled until a field has been picked.
            return SelectedField != null;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Saves always go to the constructor's template path and overwrite the loaded file.
        /// </summary>
        private void OnRequestSaveFile(object sender, EventArgs e)
        {
            TextEditor.SaveToFile(TemplatePath);
        }

        #endregion
    }
}
