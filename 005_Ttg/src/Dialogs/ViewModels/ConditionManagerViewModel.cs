using DevExpress.Xpf.Grid;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Dialogs;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// stellt ein MVVM-Modell zur Verwaltung der Formatierungsbedingungen einer Excelansicht
    /// im Dialog zur Bearbeitung der Schuldaten im TTG 8000 GO dar
    /// </summary>
    public sealed class ConditionManagerViewModel : ViewModelBase
    {
        #region Private fields

        private readonly ObservableCollection<ConditionViewModel> conditions;
        private ConditionViewModel selectedCondition;

        #endregion

        #region Constructor

        /// <summary>
        /// erzeugt ein neues MVVM-Modell zur Verwaltung der Formatierungsbedingungen einer Excelansicht
        /// im Dialog zur Bearbeitung der Schuldaten im TTG 8000 GO
        /// </summary>
        /// <param name="gridControl">enthält das DevExpress-Steuerelement, 
        /// für welches die bedingten Formatierungen verwaltet werden sollen</param>
        public ConditionManagerViewModel(GridControl gridControl)
        {
            // Datenbank erstellen, um die Übersetzungsfunktion zu nutzen
            var studentCollection = new StudentDataCollection(null);
            this.GridControl = gridControl;

            // Feldnamen ermitteln
            var fieldNames = gridControl?.Columns
                .Where(c => !String.IsNullOrWhiteSpace(c.FieldName) && c.FieldName != "RowHandle")
                .Select(c => studentCollection.GetTranslatedFieldName(c.FieldName) ?? (c.FieldName == "Tendency" ? "Tendenz" : c.FieldName)) ?? new String[0];

            // Feldnamen in das ViewModel laden, wobei die Namen alphabetisch
            // sortiert werden müssen, damit die DevExpress-Komponenten den Vergleich
            // überstehen
            this.AvailableFieldNames = new[] { "Alle Spalten" }
                .Concat(fieldNames.Where(f => f != null))
                .OrderBy(c => c, StringComparer.CurrentCulture)
                .ToArray();

            // Must exist before LoadConditions, which fills it.
            this.conditions = new ObservableCollection<ConditionViewModel>();
            this.Conditions = new ReadOnlyObservableCollection<ConditionViewModel>(this.conditions);

            this.LoadConditions();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// enthält die geladenen und verfügbaren bedingten Formatierungen, die im 
        /// DevExpress-Steuerelement der Excelansicht angezeigt werden können
        /// </summary>
        public ReadOnlyObservableCollection<ConditionViewModel> Conditions { get; private set; }
        
        /// <summary>
        /// ruft die derzeit ausgewählte bedingte Formatierung ab oder legt diese fest
        /// </summary>
        public ConditionViewModel SelectedCondition
        {
            get { return this.selectedCondition; }
            set
            {
                if (!ReferenceEquals(this.selectedCondition, value))
                {
                    this.selectedCondition = value;
                    this.RaisePropertyChanged(nameof(this.SelectedCondition));
                }
            }
        }

        /// <summary>
        /// ruft die verfügbaren Feldbezeichner im Excelsteuerelement ab
        /// </summary>
        public String[] AvailableFieldNames { get; private set; }

        #endregion

        #region Public commands

        /// <summary>
        /// ruft den MVVM-Befehl zum Erstellen einer neuen bedingten Formatierung ab
        /// </summary>
        public ICommand CreateNewConditionCommand => this.CreateOrGetCommand(this.CreateNewCondition);

        /// <summary>
        /// ruft den MVVM-Befehl zum Bearbeiten einer bedingten Formatierung ab
        /// </summary>
        public ICommand EditConditionCommand => this.CreateOrGetCommand(this.EditCondition, this.CanEditCondition);

        /// <summary>
        /// ruft den MVVM-Befehl zum Umbenennen einer bedingten Formatierung ab
        /// </summary>
        public ICommand RenameConditionCommand => this.CreateOrGetCommand(this.RenameCondition, this.CanRenameCondition);

        /// <summary>
        /// ruft den MVVM-Befehl zum Kopieren einer bedingten Formatierung ab
        /// </summary>
        public ICommand CopyConditionCommand => this.CreateOrGetCommand(this.CopyCondition, this.CanCopyCondition);

        /// <summary>
        /// ruft den MVVM-Befehl zum Löschen einer bedingten Formatierung ab
        /// </summary>
        public ICommand DeleteConditionCommand => this.CreateOrGetCommand(this.DeleteCondition, this.CanDeleteCondition);

        #endregion

        #region Public Properties

        /// <summary>
        /// ruft das DevExpress-Steuerelement ab, für welches die bedingte Formatierung verwaltet wird
        /// </summary>
        public GridControl GridControl { get; private set; }
        
        #endregion

        #region Private functions

        /// <summary>
        /// Each file is named after its condition's GUID. A name that is not a GUID is logged and
        /// skipped, but the file is kept. A file whose condition fails to load is deleted, and
        /// failures to delete are only logged.
        /// </summary>
        private void LoadConditions()
        {
            // Formatierungsbedingungen laden
            var newConditions = new List<ConditionViewModel>();
            var files = Directory.GetFiles(Folder.DynamicConditions, "*.xml");
            foreach (var path in files)
            {
                var condition = new ConditionViewModel(this);

                var fileName = Path.GetFileNameWithoutExtension(path);
                Guid guid;
                try { guid = new Guid(fileName); }
                catch (FormatException ex)
                {
                    Event.LogException(ex, true);
                    continue;
                }

                if (!condition.Load(guid))
                {
                    try { File.Delete(path); }
                    catch (IOException ex)
                    {
                        Event.LogException(ex, true);
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Event.LogException(ex, true);
                    }
                }
                else newConditions.Add(condition);
            }

            // Conditions are listed by name at load time. Later additions are appended unsorted.
            this.conditions.Fill(newConditions.OrderBy(c => c.Name));
        }
        /// <summary>
        /// The condition is added and saved only when the dialog is confirmed. It is appended, not
        /// sorted in, and is not selected.
        /// </summary>
        private async void CreateNewCondition(Object parameter)
        {
            var viewModel = new ConditionViewModel(this);
            var view = new ConditionView();

            if (await ChildDialog.ShowModalAsync(viewModel, view, "Erstellen", "Nicht erstellen"))
            {
                this.conditions.Add(viewModel);
                viewModel.Save();
            }
        }
        /// <summary>
        /// The dialog edits a copy, so cancelling leaves SelectedCondition untouched. On confirm
        /// the values are copied back and the copy is what gets saved.
        /// </summary>
        private async void EditCondition(Object parameter)
        {
            var viewModel = new ConditionViewModel(this);
            var view = new ConditionView();

            this.SelectedCondition.CopyTo(viewModel);
            if (await ChildDialog.ShowModalAsync(viewModel, view, "Speichern", "Nicht Speichern"))
            {
                viewModel.CopyTo(this.SelectedCondition);
                viewModel.Save();
            }
        }
        private Boolean CanEditCondition(Object parameter) => this.SelectedCondition != null;
        /// <summary>
        /// The input box is prefilled with the current name. The name changes and is saved only on
        /// a positive result.
        /// </summary>
        private void RenameCondition(Object parameter)
        {
            var content = this.SelectedCondition.Name;
            if (Dialog.InputBox("Formatierungsbedingung umbenennen", "Bezeichnung", ref content) == DialogResult.Positive)
            {
                this.SelectedCondition.Name = content;
                this.SelectedCondition.Save();
            }
        }
        private Boolean CanRenameCondition(object parameter) => this.SelectedCondition != null;
        private void CopyCondition(Object parameter)
        {
            // Kopie der bedingten Formatierung erstellen
            var copy = new ConditionViewModel(this);
            // The tooltip is cleared on the copy. The copy is saved before it is listed and is not
            // selected.
            this.SelectedCondition.CopyTo(copy, false);
            copy.ToolTip = null;

            // Änderungen speichern und zur Liste hinzufügen
            copy.Save();
            this.conditions.Add(copy);
        }
        private Boolean CanCopyCondition(Object parameter) => this.SelectedCondition != null;
        private void DeleteCondition(Object parameter)
        {
            // bedingte Formatierung aus Liste entfernen, falls nicht abgebrochen wird
            if (!Dialog.ShowQuestion("Bedingung löschen", $"Möchten Sie die Formatierungsbedingung \"{this.SelectedCondition.Name}\" löschen?", "Löschen", "Nicht löschen")) return;

            // bedingte Formatierung löschen
            this.SelectedCondition.Delete();

            // und aus Liste entfernen
            var index = this.conditions.IndexOf(this.SelectedCondition);
            this.conditions.Remove(this.SelectedCondition);
            this.SelectedCondition = this.conditions.Count > index ? this.conditions[index] : this.conditions.LastOrDefault();
        }
        private Boolean CanDeleteCondition(Object parameter) => this.SelectedCondition != null;

        #endregion
    }
}
