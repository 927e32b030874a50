using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Extensions;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Threading;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Reporting;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Views;
using Jalbebex.Ttg.Engine;

namespace Jalbebex.Ttg.ViewModels
{
    /// <summary>
    /// Stellt ein <see cref="TextModule"/>-<see cref="ViewModel"/> für die Ansicht bereit.
    /// </summary>
    public class TextModulesViewModel : TableWorkspaceViewModel
    {
        #region Member

        /// <summary>
        /// The module lists form a chain. packetTextModules holds the current packet,
        /// categoryTextModules narrows it by category, and TextModules narrows that by group. Each
        /// list is rebuilt only when the level above changes, so code that adds or removes modules
        /// directly must update every level, as the delete and duplicate methods do.
        /// </summary>
        readonly List<TextModule> packetTextModules = new List<TextModule>();
        readonly List<TextModule> categoryTextModules = new List<TextModule>();

        ObservableCollection<TextModule> textModules;
        ObservableCollection<TextModule> selectedTextModules;
        ObservableCollection<string> packets;
        ObservableCollection<string> categories;
        ObservableCollection<string> groups;

        TextModule currentTextModule;
        TextModule selectedTextModule;

        string searchText;
        string currentPacket;
        string currentCategory;
        string currentGroup;

        ICommand createNewTextModuleCommand;
        ICommand editCurrentTextModuleCommand;
        ICommand deleteSelectedTextModulesCommand;
        ICommand duplicateSelectedTextModulesCommand;
        ICommand deleteDuplicatedTextModulesCommand;
        ICommand gotoPreviousCommand;
        ICommand gotoNextCommand;
        ICommand organizeTextModulesCommand;
        ICommand searchCommand;
        ICommand showReportPreviewCommand;

        ObservableCollection<TextModule> filteredTextModules;

        /// <summary>
        /// Ruft das <see cref="MainWindowViewModel"/> ab.
        /// </summary>
        MainWindowViewModel mainWindowViewModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialisiert eine neue Instanz von <see cref="TextModulesViewModel"/>.
        /// </summary>
        public TextModulesViewModel(MainWindowViewModel mainWindowViewModel)
        {
            // Auflistungen erstellen
            FilteredTextModules = new ObservableCollection<TextModule>();
            // FilteredTextModules has to exist before this assignment, because the TextModules
            // setter calls FilterTextModules, which fills FilteredTextModules. searchText is still
            // null at this point, so the filter lets every module through.
            TextModules = new ObservableCollection<TextModule>();
            SelectedTextModules = new ObservableCollection<TextModule>();
            Packets = new ObservableCollection<string>();
            Categories = new ObservableCollection<string>();
            Groups = new ObservableCollection<string>();

            // Eigenschaften für Arbeitsoberfläche festlegen
            Title = "Textbausteine";
            HelpId = "00C";

            // Objekte instanziieren
            this.mainWindowViewModel = mainWindowViewModel;

            // Ereignis registrieren
            SelectedTextModules.CollectionChanged += SelectedTextModulesCollectionChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Ruft die auszugebende Liste der Textbausteine ab oder legt diese fest.
        /// </summary>
        public ObservableCollection<TextModule> TextModules
        {
            get { return textModules; }
            private set
            {
                if (textModules != value)
                {
                    textModules = value;
                    RaisePropertyChanged("TextModules");
                    FilterTextModules();
                }
            }
        }

        /// <summary>
        /// Ruft die Auflistung der gefilterten Textbausteine ab oder legt diese fest.
        /// </summary>
        public ObservableCollection<TextModule> FilteredTextModules
        {
            get { return filteredTextModules; }
            private set
            {
                if (filteredTextModules != value)
                {
                    filteredTextModules = value;
                    RaisePropertyChanged("FilteredTextModules");
                }
            }
        }

        /// <summary>
        /// Ruft den Suchbegriff ab oder legt diesen fest.
        /// </summary>
        public string SearchText
        {
            get { return searchText; }
            set
            {
                if (searchText != value)
                {
                    searchText = value;

                    RaisePropertyChanged("SearchText");
                    FilterTextModules();
                }
            }
        }

        /// <summary>
        /// Ruft die auszugebende Liste der verfügbaren Pakete ab oder legt diese fest.
        /// </summary>
        public ObservableCollection<string> Packets
        {
            get { return packets; }
            private set
            {
                if (packets != value)
                {
                    packets = value;
                    RaisePropertyChanged("Packets");
                }
            }
        }

        /// <summary>
        /// Ruft die auszugebende Liste der verfügbaren Kategorien ab oder legt diese fest.
        /// </summary>
        public ObservableCollection<string> Categories
        {
            get { return categories; }
            private set
            {
                if (categories != value)
                {
                    categories = value;
                    RaisePropertyChanged("Categories");
                }
            }
        }

        /// <summary>
        /// Ruft die auszugebende Liste der verfügbaren Gruppen ab oder legt diese fest.
        /// </summary>
        public ObservableCollection<string> Groups
        {
            get { return groups; }
            private set
            {
                if (groups != value)
                {
                    groups = value;
                    RaisePropertyChanged("Groups");
                }
            }
        }

        /// <summary>
        /// Ruft den aktuellen Textbaustein ab oder legt diesen fest.
        /// </summary>
        public TextModule CurrentTextModule
        {
            get { return currentTextModule; }
            set
            {
                // A changed previous module is saved before the switch, so edits are kept when
                // another row becomes current. Assigning the same instance saves nothing.
                if (currentTextModule != value)
                {
                    // Vorherige Daten speichern
                    if (currentTextModule != null && currentTextModule.HasChanged)
                        currentTextModule.Save();

                    currentTextModule = value;
                    RaisePropertyChanged("CurrentTextModule");
                }
            }
        }

        /// <summary>
        /// Ruft die Auflistung der markierten Textbausteine ab oder legt diese fest.
        /// </summary>
        public ObservableCollection<TextModule> SelectedTextModules
        {
            get { return selectedTextModules; }
            set
            {
                if (selectedTextModules != value)
                {
                    selectedTextModules = value;
                    RaisePropertyChanged("SelectedTextModules");
                }
            }
        }

        /// <summary>
        /// Ruft das aktuell ausgewählte Paket ab oder legt dieses fest.
        /// </summary>
        public string CurrentPacket
        {
            get { return currentPacket; }
            set
            {
                if (currentPacket != value)
                {
                    currentPacket = value;
                    RaisePropertyChanged("CurrentPacket");

                    // Null is never passed to Active. The temporary resets made by UpdatePacket
                    // and by the parent levels therefore keep the remembered selection available
                    // for the restore that follows.
                    if (value != null && Active.Packet != currentPacket)
                        Active.SetPacket(currentPacket);

                    // Textbausteine für ausgewähltes Paket zusammenstellen
                    packetTextModules.Clear();
                    packetTextModules.AddRange(currentPacket == Wildcard.AllPackets ? TextModule.Repository : TextModule.Repository.Where(t => t.Packet == currentPacket));

                    // Katagorien laden
                    CurrentCategory = null;
                    // CurrentCategory is reset before Categories is refilled, so the category
                    // level, the group level and TextModules are rebuilt from the new
                    // packetTextModules. The last OrderBy sorts the distinct values, because
                    // Distinct does not promise to keep the earlier order.
                    Categories.Fill(packetTextModules.Select(t => t.Category).OrderBy(c => c).Distinct().OrderBy(s => s));

                    // Wenn Paket gewählt, zusätzlich "Alle Kategorien" hinzufügen
                    if (currentPacket != null)
                    {
                        // The wildcard is added only when a packet is set; with no packet,
                        // CurrentCategory stays null. Otherwise the remembered Active.Category is
                        // restored if it is still listed. If it is not, the first entry is used,
                        // which is the wildcard.
                        Categories.Insert(0, Wildcard.AllCategories);

                        // Vorherige ausgewählte Kategorie selektieren
                        CurrentCategory = (Active.Category != null && categories.Contains(Active.Category)) ? Active.Category : categories.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Ruft die aktuell ausgewählte Kategorie ab oder legt diese fest.
        /// </summary>
        public string CurrentCategory
        {
            get { return currentCategory; }
            set
            {
                if (currentCategory != value)
                {
                    currentCategory = value;
                    RaisePropertyChanged("CurrentCategory");

                    if (currentCategory != null && Active.Category != currentCategory)
                        Active.SetCategory(currentCategory);

                    // Textbausteine für ausgewählte Kategorie zusammenstellen
                    categoryTextModules.Clear();
                    // Same scheme as the packet level: the wildcard takes the whole packet list,
                    // and any other value narrows it by category.
                    categoryTextModules.AddRange(currentCategory == Wildcard.AllCategories ? packetTextModules : packetTextModules.Where(t => t.Category == currentCategory));

                    // Gruppen laden
                    CurrentGroup = null;
                    Groups.Fill(categoryTextModules.Select(t => t.Group).OrderBy(g => g).Distinct().OrderBy(s => s));

                    // Wenn Kategorie gewählt, zusätzlich "Alle Gruppen" hinzufügen
                    if (currentCategory != null)
                    {
                        // As with categories, the previous group is restored if present. Otherwise
                        // the wildcard at index 0 is chosen.
                        Groups.Insert(0, Wildcard.AllGroups);

                        // Vorherige ausgewählte Gruppe selektieren
                        CurrentGroup = (Active.Group != null && groups.Contains(Active.Group)) ? Active.Group : groups.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Ruft die aktuell ausgewählte Gruppe ab oder legt diese fest.
        /// </summary>
        public string CurrentGroup
        {
            get { return currentGroup; }
            set
            {
                if (currentGroup != value)
                {
                    currentGroup = value;
                    RaisePropertyChanged("CurrentGroup");

                    if (currentGroup != null && Active.Group != currentGroup)
                        Active.SetGroup(currentGroup);

                    // Textbausteine für ausgewählte Gruppe zusammenstellen
                    TextModules.Fill(currentGroup == Wildcard.AllGroups ? categoryTextModules : categoryTextModules.Where(t => t.Group == currentGroup));
                    // TextModules.Fill changes the collection in place, so the TextModules setter
                    // does not run. The filter has to be applied here instead.
                    FilterTextModules();
                }
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Gehen zum vorherigen Paket ab.
        /// </summary>
        public ICommand GotoPreviousCommand
        {
            get
            {
                // Each command is created on first access and cached, so bindings always get the
                // same instance.
                return gotoPreviousCommand ?? (gotoPreviousCommand = new RelayCommand
                    (
                        p => GotoPrevious(),
                        p => CanGotoPrevious(),
                        "Voriges Paket"
                    ));
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Gehen zum nächsten Paket ab.
        /// </summary>
        public ICommand GotoNextCommand
        {
            get
            {
                return gotoNextCommand ?? (gotoNextCommand = new RelayCommand
                    (
                        p => GotoNext(),
                        p => CanGotoNext(),
                        "Nächstes Paket"
                    ));
            }
        }

        /// <summary>
        /// Ruft eine Auflistung der existierenden Pakete ab.
        /// </summary>
        public IEnumerable<string> ExistingPackets
        {
            get
            {
                // Packet names are sorted and exclude string.Empty. The result is lazy and is read
                // again from the repository on each enumeration.
                return TextModule.Repository.GroupBy(s => s.Packet).OrderBy(d => d.Key).Where(d => d.Key != string.Empty)
                            .Select(d => d.Key);
            }
        }

        /// <summary>
        /// Ruft eine Auflistung der existierenden Kategorien ab.
        /// </summary>
        public IEnumerable<string> ExistingCategories
        {
            get
            {
                return TextModule.Repository.GroupBy(s => s.Category).OrderBy(d => d.Key).Where(d => d.Key != string.Empty)
                            .Select(d => d.Key);
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Erstellen eines neuen Textbausteins ab.
        /// </summary>
        public ICommand CreateNewTextModuleCommand
        {
            get
            {
                return createNewTextModuleCommand ?? (createNewTextModuleCommand = new RelayCommand
                    (
                        CreateNewTextModule,
                        null,
                        "Neu"
                    ));
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Bearbeiten des aktuellen Textbausteins ab.
        /// </summary>
        public ICommand EditCurrentTextModuleCommand
        {
            get
            {
                return editCurrentTextModuleCommand ?? (editCurrentTextModuleCommand = new RelayCommand
                    (
                        EditCurrentTextModule,
                        CanEditCurrentTextModule,
                        "Bearbeiten"
                    ));
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Löschen der ausgewählten Textbausteine ab.
        /// </summary>
        public ICommand DeleteSelectedTextModulesCommand
        {
            get
            {
                return deleteSelectedTextModulesCommand ?? (deleteSelectedTextModulesCommand = new RelayCommand
                    (
                        DeleteSelectedTextModules,
                        CanDeleteSelectedTextModules,
                        "Löschen"
                    ));
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Duplizieren der ausgewählten Textbausteine ab.
        /// </summary>
        public ICommand DuplicateSelectedTextModulesCommand
        {
            get
            {
                return duplicateSelectedTextModulesCommand ?? (duplicateSelectedTextModulesCommand = new RelayCommand
                    (
                        DuplicateSelectedTextModules,
                        CanDuplicateSelectedTextModules,
                        "Duplizieren"
                    ));
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Löschen doppelter Textbausteine im aktuellen Paket ab.
        /// </summary>
        public ICommand DeleteDuplicatedTextModulesCommand
        {
            get
            {
                // GetDuplicatedTextModules compares Packet with CurrentPacket directly and does
                // not expand the all-packets wildcard. For that reason the command is disabled
                // while the wildcard is selected.
                return deleteDuplicatedTextModulesCommand ?? (deleteDuplicatedTextModulesCommand = new RelayCommand
                    (
                        DeleteDuplicatedTextModules,
                        p => CurrentPacket != Wildcard.AllPackets,
                        "Doppelte löschen"
                    ));
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Ändern der Paket/Kategorie/Gruppen-Zuordnung von Textbausteinen ab.
        /// </summary>
        public ICommand OrganizeTextModulesCommand
        {
            get
            {
                return organizeTextModulesCommand ?? (organizeTextModulesCommand = new RelayCommand
                    (
                        OrganizeTextModules,
                        CanOrganizeTextModules,
                        "Zuordnung ändern"
                    ));
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Suchen nach Textbausteinen ab.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return searchCommand ?? (searchCommand = new RelayCommand
                    (
                        Search,
                        null,
                        "Suchen"
                    ));
            }
        }

        /// <summary>
        /// Ruft den Befehl zum Anzeigen der Druckvorschau für die Textbausteinübersicht ab.
        /// </summary>
        public ICommand ShowReportPreviewCommand
        {
            get
            {
                return showReportPreviewCommand ?? (showReportPreviewCommand = new RelayCommand
                    (
                        ShowReportPreview,
                        null,
                        null
                    ));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lädt die Daten der <see cref="WorkspaceViewModel"/>.
        /// </summary>
        protected override void Load()
        {
            UpdatePacket();
            // The setter refilters only when the value differs. An empty search text matches every
            // module, just like null.
            SearchText = string.Empty;
        }

        /// <summary>
        /// Speichert die Daten der <see cref="WorkspaceViewModel"/>.
        /// </summary>
        protected override void Save()
        {
            // This saves whenever a module is current, without the HasChanged check that the
            // CurrentTextModule setter uses.
            if (CurrentTextModule != null)
                CurrentTextModule.Save();
        }

        /// <summary>
        /// Aktualisiert die aktuellen Pakete und Kategorien.
        /// </summary>
        void UpdatePacket()
        {
            // Setting null first makes the later assignment differ from the stored value even when
            // the same packet is chosen again. That forces the setter to rebuild the packet,
            // category and group lists from the repository. The null is not passed to Active, so
            // Active.Packet still holds the previous choice for the restore below.
            CurrentPacket = null;

            Packets.Fill(TextModule.Repository.Select(t => t.Packet).Distinct().OrderBy(p => p));
            Packets.Insert(0, Wildcard.AllPackets);

            // Falls back when Active.Packet is null or no longer in the list.
            CurrentPacket = (Active.Packet != null && Packets.Contains(Active.Packet)) ? Active.Packet : Packets.SecondOrFirstOrDefault();

            // ReSharper disable once PossibleNullReferenceException
            if (CurrentTextModule != null)
            {
                // The selection is reset to the current module so the selection-based commands act
                // on it.
                SelectedTextModules.Clear();
                SelectedTextModules.Add(CurrentTextModule);
            }
        }

        /// <summary>
        /// Filtert die Textbausteine nach dem Suchbegriff.
        /// </summary>
        void FilterTextModules()
        {
            // The match is case-sensitive and looks for substrings in the number, text or usage;
            // for example, number 1234 matches "23". Modules with a null Text or Usage are matched
            // only through their other fields. Input that is empty or only whitespace shows all
            // modules.
            IEnumerable<TextModule> filtered = !string.IsNullOrWhiteSpace(searchText) ?
                TextModules.Where(t => (t.Number.HasValue && t.Number.ToString().IndexOf(searchText) >= 0) || (t.Text != null && t.Text.IndexOf(searchText) >= 0) || (t.Usage != null && t.Usage.IndexOf(searchText) >= 0)) : 
                TextModules;

            RaiseDataUpdateStarted();
            FilteredTextModules.Fill(filtered);
            RaiseDataUpdateCompleted();
        }

        /// <summary>
        /// Gibt an, ob die ausgewählten Textbausteine gelöscht werden können.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        /// <returns>True, wenn die ausgewählten Textbausteine gelöscht werden können, andernfalls False.</returns>
        bool CanDeleteSelectedTextModules(object parameter)
        {
            return SelectedTextModules.Count > 0;
        }

        /// <summary>
        /// Gibt an, ob die ausgewählten Textbausteine dupliziert werden können.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        /// <returns>True, wenn die ausgewählten Textbausteine dupliziert werden können, andernfalls False.</returns>
        bool CanDuplicateSelectedTextModules(object parameter)
        {
            return SelectedTextModules.Count > 0;
        }

        /// <summary>
        /// Ruft eine Auflistung doppelter Textbausteine ab.
        /// </summary>
        /// <returns>Eine Auflistung der doppelten Textbausteine.</returns>
        List<TextModule> GetDuplicatedTextModules()
        {
            // Zusätzliche Liste für Vergleich benötigt, da im Repository keine Elemente gelöscht werden dürfen
            IEnumerable<TextModule> different = TextModule.Repository.Where(t => t.Packet == CurrentPacket).Distinct(new TextModuleEqualityComparer());
            // Keeps one module of each set that TextModuleEqualityComparer treats as equal and
            // returns the others, all within the current packet. For example, three equal modules
            // give two results. different is a deferred query that is re-enumerated for every
            // candidate. ToList fixes the result before any deletion starts.
            return TextModule.Repository.Where(t => t.Packet == CurrentPacket && !different.ContainsReference(t)).ToList();
        }

        /// <summary>
        /// Löscht die ausgewählten Textbausteine.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        void DeleteSelectedTextModules(object parameter)
        {
            // Meldung ausgeben, dass Textbausteine gelöscht werden
            if (!Dialog.ShowQuestion(string.Format("Möchten Sie die markierten Textbausteine ({0}) wirklich löschen?", SelectedTextModules.Count), null, "Löschen", "Nicht löschen")) return;

            using (WaitDialog dialog = new WaitDialog("Textbausteine löschen", "Die markierten Textbausteine werden gelöscht...", false))
            {
                dialog.MaxValue = SelectedTextModules.Count;

                try
                {
                    RaiseDataUpdateStarted();

                    // One connection stays open for all deletions. It is closed in finally even
                    // when a Delete throws.
                    DataAccessManager.Provider.OpenConnection(true);

                    // The loop runs over a snapshot, so it is not affected if the selection
                    // changes while modules are removed from the bound lists. Null entries are
                    // skipped because the selection can hold null, which the create and edit
                    // callbacks add when no module was current.
                    foreach (TextModule textModule in SelectedTextModules.Where(t => t != null).ToList())
                    {
                        textModule.Delete();
                        // FilteredTextModules is not updated here, because FilterTextModules
                        // rebuilds it after the loop.
                        TextModules.RemoveReference(textModule);
                        packetTextModules.RemoveReference(textModule);
                        categoryTextModules.RemoveReference(textModule);

                        dialog.Value++;
                    }

                    // When the last module of the current group is gone, the navigation lists are
                    // rebuilt from the repository so the empty packet, category or group can drop
                    // out.
                    if (TextModules.Count == 0)
                        UpdatePacket();

                    FilterTextModules();
                    // An empty selection disables the delete, duplicate and organize commands.
                    SelectedTextModules.Clear();
                }
                finally
                {
                    DataAccessManager.Provider.CloseConnection();
                    RaiseDataUpdateCompleted();
                }
            }
        }

        /// <summary>
        /// Dupliziert die ausgewählten Textbausteine.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        void DuplicateSelectedTextModules(object parameter)
        {
            // Wenn kein Parameter übergeben wurde, abbrechen
            if (parameter == null) return;

            // The command parameter has to be the GridControl with a TableView. Any other type
            // makes these casts throw.
            GridControl textModuleDataGrid = (GridControl)parameter;
            List<TextModule> selected = SelectedTextModules.Where(t => t != null).ToList();

            using (WaitDialog dialog = new WaitDialog("Textbausteine duplizieren", "Die markierten Textbausteine werden dupliziert...", false))
            {
                dialog.MaxValue = selected.Count;
                TableView view = (TableView)textModuleDataGrid.View;

                // Ausgewählte Einträge duplizieren
                try
                {
                    RaiseDataUpdateStarted();

                    List<TextModule> duplicates = new List<TextModule>();

                    foreach (TextModule textModule in selected)
                    {
                        TextModule newTextModule = TextModule.CreateNew(true);
                        newTextModule.Packet = textModule.Packet;
                        newTextModule.Category = textModule.Category;
                        newTextModule.Group = textModule.Group;
                        // The source's Usage is not taken over.
                        newTextModule.Number = textModule.Number;
                        newTextModule.Text = textModule.Text;

                        // Neue Textbausteine sind nicht als Favorit markiert
                        newTextModule.IsFavorite = false;

                        // Kein Flag übergeben
                        newTextModule.Flag = TextModuleFlag.None;

                        // Neuer Textbaustein in Datenbank speichern
                        newTextModule.Save();

                        // Neuer Textbaustein den gefilterten/nicht gefilterten Textbausteinen hinzufügen
                        duplicates.Add(newTextModule);
                        // The copy is added to both lists directly instead of calling
                        // FilterTextModules, so its row exists in the grid at once and can be
                        // selected. It is shown even if it does not match the search text.
                        TextModules.Add(newTextModule);
                        FilteredTextModules.Add(newTextModule);

                        // Duplizierte Textbausteine markieren
                        int rowHandle = textModuleDataGrid.GetRowHandleByListIndex(FilteredTextModules.IndexOf(newTextModule));
                        view.SelectRow(rowHandle);

                        dialog.Value++;
                    }

                    // Copies share packet, category and group with their sources, so they belong
                    // in the cached levels too. Without this, a later group switch within the same
                    // category would not show them.
                    packetTextModules.AddRange(duplicates);
                    categoryTextModules.AddRange(duplicates);
                }
                finally
                {
                    RaiseDataUpdateCompleted();
                }
            }
        }

        /// <summary>
        /// Löscht doppelte Textbausteine im ausgewählten Paket.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        void DeleteDuplicatedTextModules(object parameter)
        {
            // Sicherheitsabfrage für Benutzer
            if (!Dialog.ShowQuestion("Möchten Sie wirklich alle doppelten Textbausteine in diesem Paket löschen?", null, "Löschen", "Nicht löschen"))
                return;

            // The list is collected after the confirmation and before the wait dialog, so MaxValue
            // matches the number to delete.
            List<TextModule> duplicates = GetDuplicatedTextModules();

            using (WaitDialog dialog = new WaitDialog("Doppelte Textbausteine löschen", "Alle doppelten Textbausteine in diesem Paket werden gelöscht...", false))
            {
                dialog.MaxValue = duplicates.Count;

                try
                {
                    RaiseDataUpdateStarted();

                    foreach (TextModule textModule in duplicates)
                    {
                        textModule.Delete();
                        TextModules.RemoveReference(textModule);
                        // Unlike DeleteSelectedTextModules, this method does not call
                        // FilterTextModules afterwards. Each module is therefore also removed from
                        // FilteredTextModules here.
                        FilteredTextModules.RemoveReference(textModule);
                        packetTextModules.RemoveReference(textModule);
                        categoryTextModules.RemoveReference(textModule);

                        dialog.Value++;
                    }

                    // Wenn alle Textbausteine gelöscht sind, Pakete aktualisieren
                    if (TextModules.Count == 0)
                        UpdatePacket();
                }
                finally
                {
                    RaiseDataUpdateCompleted();
                }
            }
        }

        /// <summary>
        /// Erstellt einen neuen Textbaustein.
        /// </summary>
        /// <param name="parameter">Der übergebene Parameter.</param>
        void CreateNewTextModule(object parameter)
        {
            // The callback runs for every dialog result, so the lists are rebuilt even when
            // nothing was saved. UpdatePacket forces a full rebuild from the repository, so a new
            // packet, category or group appears. Afterwards the previous module is made current
            // and selected again. If none was current, null is added to the selection, which the
            // selection handler ignores and the commands filter out.
            TextModule originalTextModule = CurrentTextModule;
            TextModuleViewModel viewModel = new TextModuleViewModel(null);
            TextModuleView view = new TextModuleView();

            Action<bool?> onResultReceived = result =>
            {
                UpdatePacket();
                CurrentTextModule = originalTextModule;
                SelectedTextModules.Clear();
                SelectedTextModules.Add(CurrentTextModule);
            };

            // ReSharper disable once RedundantArgumentDefaultValue
            ChildWindow childWindow = new ChildWindow(viewModel, view, Strings.Close, null, onResultReceived);
            childWindow.ShowModal();
        }

        /// <summary>
        /// Bearbeitet den aktuellen Textbaustein.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        void EditCurrentTextModule(object parameter)
        {
            // Same flow as CreateNewTextModule, but the dialog receives the current module.
            TextModule originalTextModule = CurrentTextModule;
            TextModuleViewModel viewModel = new TextModuleViewModel(originalTextModule);
            TextModuleView view = new TextModuleView();

            Action<bool?> onResultReceived = result =>
            {
                UpdatePacket();
                CurrentTextModule = originalTextModule;
                SelectedTextModules.Clear();
                SelectedTextModules.Add(CurrentTextModule);
            };

            // ReSharper disable once RedundantArgumentDefaultValue
            ChildWindow childWindow = new ChildWindow(viewModel, view, Strings.Close, null, onResultReceived);
            childWindow.ShowModal();
        }

        /// <summary>
        /// Gibt an, ob der aktuelle Textbaustein bearbeitet werden kann.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        /// <returns>True, wenn der aktuelle Textbaustein bearbeitet werden kann, andernfalls False.</returns>
        bool CanEditCurrentTextModule(object parameter)
        {
            return CurrentTextModule != null;
        }

        /// <summary>
        /// Wechselt zum vorherigen Paket.
        /// </summary>
        void GotoPrevious()
        {
            // CanGotoPrevious guarantees that the index is above 0. Packets starts with the
            // all-packets wildcard, so with [wildcard, A, B] and B current, the step goes to A,
            // and from A it goes to the wildcard.
            int index = Packets.IndexOf(CurrentPacket);
            index--;
            CurrentPacket = Packets[index];
        }

        /// <summary>
        /// Gibt an, ob zum vorherigen Paket gewechselt werden kann.
        /// </summary>
        /// <returns>True, wenn zum vorherigen Paket gewechselt werden kann, andernfalls False.</returns>
        bool CanGotoPrevious()
        {
            return Packets.IndexOf(CurrentPacket) > 0;
        }

        /// <summary>
        /// Wechselt zum nächsten Paket.
        /// </summary>
        void GotoNext()
        {
            int index = Packets.IndexOf(CurrentPacket);
            index++;
            CurrentPacket = Packets[index];
        }

        /// <summary>
        /// Gibt an, ob zum nächsten Paket gewechselt werden kann.
        /// </summary>
        /// <returns>True, wenn zum nächsten Paket gewechselt werden kann, andernfalls False.</returns>
        bool CanGotoNext()
        {
            // With [wildcard, A, B], index 2 is the last one and this returns false. When
            // CurrentPacket is not in the list, IndexOf gives -1, so this returns true and
            // GotoNext moves to index 0, the wildcard.
            return Packets.IndexOf(CurrentPacket) < Packets.Count - 1;
        }

        /// <summary>
        /// Ändert die Paket/Kategorie/Gruppen-Zuordnung der ausgewählten Textbausteine.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        void OrganizeTextModules(object parameter)
        {
            // A copy is taken because UpdatePacket in the callback rebuilds the lists after the
            // saves. Null entries are dropped.
            List<TextModule> selected = new List<TextModule>(SelectedTextModules.Where(t => t != null));
            OrganizeTextModulesViewModel viewModel = new OrganizeTextModulesViewModel(selected);
            OrganizeTextModulesView view = new OrganizeTextModulesView();

            Action<bool?> onResultReceived = result =>
            {
                // Changes are applied only on an explicit confirmation; false or null leaves every
                // module as it was.
                if (result == true)
                {
                    try
                    {
                        RaiseDataUpdateStarted();

                        // One connection covers all saves. It is closed in finally, also when a
                        // save throws.
                        DataAccessManager.Provider.OpenConnection(true);
                        foreach (TextModule textModule in selected)
                        {
                            // Entsprechenden Textbaustein bestimmen
                            TextModule saveTextModule = viewModel.Mode == OrganizationMode.Move ? textModule : TextModule.CreateNew(true);

                            // Wenn Textbaustein kopiert wird, entsprechende Eigenschaften kopieren
                            if (viewModel.Mode != OrganizationMode.Move) textModule.CopyTo(saveTextModule, false, false);

                            // Wenn ein neues Paket zugewiesen wird, anpassen
                            if (viewModel.NewPacket != "Keine Änderung") saveTextModule.Packet = viewModel.NewPacket;

                            // Wenn eine neue Kategorie zugewiesen wird, anpassen
                            if (viewModel.NewCategory != "Keine Änderung") saveTextModule.Category = viewModel.NewCategory;

                            // Wenn eine neue Gruppe zugewiesen wird, anpassen
                            if (viewModel.NewGroup != "Keine Änderung") saveTextModule.Group = viewModel.NewGroup;

                            // Textbaustein speichern
                            saveTextModule.Save();
                        }

                        // This runs only after all saves, so new packets, categories or groups
                        // appear in the lists.
                        UpdatePacket();
                    }
                    finally
                    {
                        DataAccessManager.Provider.CloseConnection();
                        RaiseDataUpdateCompleted();
                    }
                }
            };

            // ReSharper disable once RedundantArgumentDefaultValue
            ChildWindow childWindow = new ChildWindow(viewModel, view, "Zuordnung ändern", "Abbrechen", onResultReceived);
            childWindow.ShowModal();
        }

        /// <summary>
        /// Gibt an, ob die Paket/Kategorie/Gruppen-Zuordnung der ausgewählten Textbausteine geändert werden kann.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        /// <returns>True, wenn die Paket/Kategorie/Gruppen-Zuordnung der ausgewählten Textbausteine geändert werden kann, andernfalls False.</returns>
        bool CanOrganizeTextModules(object parameter)
        {
            return SelectedTextModules.Count > 0;
        }

        /// <summary>
        /// Sucht nach Textbausteinen.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        void Search(object parameter)
        {
            // Wenn es sich um ein Persistent handelt, speichern
            IPersistent topPersistent = mainWindowViewModel.ActiveWorkspaceViewModel as IPersistent;

            if (topPersistent != null)
            {
                topPersistent.Save();
                mainWindowViewModel.ActiveWorkspaceViewModel.Close();
            }

            // The search is limited to the current packet unless the all-packets wildcard is
            // selected.
            TextModuleSearchViewModel viewModel = new TextModuleSearchViewModel(TextModule.Repository.Where(t => t.Packet == CurrentPacket || CurrentPacket == Wildcard.AllPackets));
            SearchView view = new SearchView();

            Action<bool?> onResultReceived = async result =>
            {
                if (topPersistent != null)
                {
                    topPersistent.Load();
                    await mainWindowViewModel.ShowWorkspaceAsync((WorkspaceViewModel)topPersistent);
                }
            };

            // ReSharper disable once RedundantArgumentDefaultValue
            ChildWindow childWindow = new ChildWindow(viewModel, view, Strings.Close, null, onResultReceived);
            childWindow.ShowModal();
        }

        /// <summary>
        /// Zeigt die Druckvorschau der Textbausteinübersicht an.
        /// </summary>
        /// <param name="parameter">Der Befehlsparameter.</param>
        void ShowReportPreview(object parameter)
        {
            TextModulePrepressViewModel viewModel = new TextModulePrepressViewModel();
            TextModulePrepressView view = new TextModulePrepressView();

            viewModel.Load();

            Func<bool> work = () =>
            {
                XtraReport report = new XtraReport();

                // Only modules whose category is ticked in the dialog are included, so with no
                // category ticked the report is empty. The packet filter honours the wildcard.
                List<TextModuleData> list = TextModule.Repository.Where(t => (viewModel.CurrentPacket == Wildcard.AllPackets || t.Packet == viewModel.CurrentPacket) &&
                                                  viewModel.Categories.Any(c => c.IsSelected && c.Object == t.Category)).Select(t => new TextModuleData(t)).ToList();
                string filePath = Path.Combine(Folder.DynamicListTemplates, "Textbausteinübersicht.repx");
                // The template is copied from the static folder only when it is missing, so an
                // existing file in the dynamic folder is kept.
                if (!File.Exists(filePath)) MainData.CopyFile(Path.Combine(RelativeFolder.StaticListTemplates, "Textbausteinübersicht.repx"), filePath, true);

                FileTemplate fileTemplate = new FileTemplate(filePath);
                fileTemplate.Load();
                fileTemplate.DataSource = new TextModuleDataCollection(list);

                Page[] pages = fileTemplate.GetPages();
                report.Pages.AddRange(pages);

                PrintPreviewWindow.ShowPreview(report);

                return true;
            };

            Action<bool?> onResultReceived = result =>
            {
                if (result == true)
                {
                    // The dialog settings are saved before the job starts. work reads
                    // CurrentPacket and Categories from the view model when it runs, not when it
                    // was created.
                    viewModel.Save();

                    PrimaryJob<bool> job = new PrimaryJob<bool>(work);
                    job.Execute("Die Druckvorschau wird erstellt...");
                }
            };

            // ReSharper disable once RedundantArgumentDefaultValue
            ChildWindow childWindow = new ChildWindow(viewModel, view, "Druckvorschau", "Abbrechen", onResultReceived);
            childWindow.ShowModal();
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Ereignishandler für Änderungen der ausgewählten Textbausteine
        /// </summary>
        void SelectedTextModulesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The item is remembered only when exactly one non-null item is added. Clear, removals
            // and multi-item changes leave the stored value as it was.
            if (args.NewItems != null && args.NewItems.Count == 1 && args.NewItems[0] != null)
                selectedTextModule = (TextModule)args.NewItems[0];
        }

        #endregion
    }
}
