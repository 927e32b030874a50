/*
 * Models one kind of template: the files with one extension in one folder, each listed with the
 * text of an optional note file that has the same name and a .txt extension. Templates holds the
 * current list. ReloadTemplates rebuilds it from disk, and create, rename and delete keep it in
 * step with the files. EditTemplate chooses an editor by extension and folder. Rename, delete and
 * the designer path of EditTemplate end with Program.ClearTemplateCache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Reporting;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Eine Art von Vorlagen in der Vorlagenverwaltung: die Dateien mit einer Endung in einem Ordner der Benutzerdaten.
    /// </summary>
    public sealed class TemplateCategory
    {
        /// <summary>
        /// Makes a new template file for this category and returns it, or null; only the
        /// four-argument constructor sets it, and CreateNewTemplate needs it.
        /// </summary>
        private readonly Func<TemplateCategory, TemplateInfo> createTemplate;

        public TemplateCategory(string title, string directory, string extension)
            : this(title, directory, extension, null)
        {
        }

        /// <summary>
        /// Takes a fixed list; Directory and Extension stay null, so a later ReloadTemplates
        /// empties Templates, as Directory.Exists(null) is false.
        /// </summary>
        public TemplateCategory(string title, IList<TemplateInfo> templates)
        {
            Title = title;
            Templates = new ObservableCollection<TemplateInfo>(templates);
        }

        public TemplateCategory(string title, string directory, string extension, Func<TemplateCategory, TemplateInfo> createTemplate)
        {
            Title = title;
            Directory = directory;
            Extension = extension;
            this.createTemplate = createTemplate;
            Templates = new ObservableCollection<TemplateInfo>();
            // The list is filled at once from the folder.
            ReloadTemplates();
        }

        public string Title { get; private set; }

        public string Directory { get; private set; }

        public string Extension { get; private set; }

        public ObservableCollection<TemplateInfo> Templates { get; private set; }

        public void ReloadTemplates()
        {
            Templates.Clear();
            // A missing folder gives an empty list, not an error.
            if (!System.IO.Directory.Exists(Directory))
                return;
            // Files are sorted by path ignoring case, for example a.repx before B.repx.
            foreach (var path in System.IO.Directory.GetFiles(Directory, "*" + Extension).OrderBy(p => p, StringComparer.OrdinalIgnoreCase))
                Templates.Add(CreateTemplateInfo(path));
        }

        /// <summary>
        /// Erstellt eine neue Vorlage (die Bezeichnung erfragt die Erstellung) und gibt sie an den Aufrufer weiter.
        /// </summary>
        public void CreateNewTemplate(Action<TemplateInfo> callback)
        {
            // The folder must exist before the factory writes into it; an existing folder is left
            // as is.
            System.IO.Directory.CreateDirectory(Directory);
            var template = createTemplate(this);
            // A null result ends here without reloading or calling back.
            if (template == null)
                return;
            ReloadTemplates();
            // The callback gets the instance from the reloaded list with the same path, so it can
            // be selected there; the factory's own object is passed only when no listed path
            // matches exactly.
            callback?.Invoke(Templates.FirstOrDefault(t => t.Path == template.Path) ?? template);
        }

        /// <summary>
        /// Öffnet eine Vorlage: Ankreuzzeugnisse im Ankreuzzeugnis-Editor, Berichte im Designer, Dokumente im zugehörigen Programm.
        /// </summary>
        public void EditTemplate(TemplateInfo template)
        {
            if (template == null)
                return;
            if (Extension == ".crep")
            {
                var service = new Crosswise.CrossService();
                // The editor task is discarded, not awaited, so EditTemplate returns at once.
                _ = service.ShowEditorAsync(service.LoadTemplate(template.Path), template.Path);
                return;
            }
            if (Extension != ".repx")
            {
                // Any extension other than .repx and .crep opens in the program the shell
                // associates with the file.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(template.Path) { UseShellExecute = true });
                return;
            }
            if (Directory == Engine.IO.Folder.DynamicCheckedReportTemplates)
            {
                // Reports in the checked report folder open in a modal window; closing it saves
                // the editor whatever the result.
                var checkedReport = new CheckedReportTemplate(template.Path);
                checkedReport.Load();
                var editor = new CheckedReportEditorViewModel(checkedReport);
                new ChildWindow(editor, new Views.CheckedReportEditorView(), "Schließen", null, result => editor.Save()).ShowModal();
                return;
            }
            var fileTemplate = new FileTemplate(template.Path);
            // The wait dialog covers only loading and attaching sample data, and it closes before
            // the designer appears.
            using (new WaitDialog("Die Vorlage wird zur Bearbeitung geöffnet...", null, true))
            {
                fileTemplate.Load();
                InitStudentDataSource(fileTemplate);
            }
            fileTemplate.ShowDesigner();
            Program.ClearTemplateCache();
        }

        public void RenameTemplate(TemplateInfo template, string name)
        {
            // Only the base name changes; folder and extension stay. For example, C:\T\Alt.repx
            // renamed to Neu becomes C:\T\Neu.repx, and Alt.txt becomes Neu.txt. If File.Move
            // throws, for example because the target exists, the note is not moved and the list is
            // not reloaded.
            var path = Path.Combine(Path.GetDirectoryName(template.Path), name + Path.GetExtension(template.Path));
            File.Move(template.Path, path);
            var note = Path.ChangeExtension(template.Path, ".txt");
            if (File.Exists(note))
                File.Move(note, Path.ChangeExtension(path, ".txt"));
            ReloadTemplates();
            Program.ClearTemplateCache();
        }

        public void DeleteTemplate(TemplateInfo template)
        {
            // Declining the question leaves files and list unchanged.
            if (!Dialog.ShowQuestion("Möchten Sie die Vorlage \"" + template.Name + "\" wirklich löschen?", null, "Ja, löschen", "Nein, behalten"))
                return;
            File.Delete(template.Path);
            var note = Path.ChangeExtension(template.Path, ".txt");
            if (File.Exists(note))
                File.Delete(note);
            // Removes this entry without reloading from disk.
            Templates.Remove(template);
            Program.ClearTemplateCache();
        }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Die Beschreibung einer Vorlage steht in einer Textdatei gleichen Namens daneben.
        /// </summary>
        private static TemplateInfo CreateTemplateInfo(string path)
        {
            // For example, Zeugnis.repx has its note in Zeugnis.txt; the template's own content is
            // not read here.
            string notePath = Path.ChangeExtension(path, ".txt");
            return new TemplateInfo(path, null, File.Exists(notePath) ? File.ReadAllBytes(notePath) : null);
        }

        /// <summary>
        /// Gibt einer Vorlage die Daten eines Schülers (des aktiven oder des ersten), damit der Designer die Felder anbietet.
        /// </summary>
        public static void InitStudentDataSource(XpressTemplate template)
        {
            // Uses the active student or else the first stored one; with no students the data
            // source is an empty collection.
            var student = Active.Student ?? Student.Repository.FirstOrDefault();
            template.DataSource = student == null ? new StudentDataCollection() : new StudentDataCollection(new StudentData(student));
        }
    }
}
