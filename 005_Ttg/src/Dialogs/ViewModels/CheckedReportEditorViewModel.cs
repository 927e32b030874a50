/*
 * Edits a checked report template as an ordered, observable list of entries and decides when the
 * template is written back. The constructor loads the template and subscribes to every entry, so
 * any property change sets the shared hasChanged flag, which Save, OpenDesigner and EditSettings
 * check before writing. CurrentEntry anchors every command: new entries are inserted relative to
 * it, and moves and removal act on it. Changing it recomputes sentenceCount, the run of sentences
 * directly below it that group moves and check mark propagation treat as belonging to it. The
 * variant flags are read from and written back to a variant code stored for the template's path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Reporting;
using Jalbebex.Ttg.ViewModels;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// View model for the checked report editor.
    /// </summary>
    public sealed class CheckedReportEditorViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Entries returns this template's own collection, so every insert, move and removal below
        /// changes the template's list directly.
        /// </summary>
        private readonly CheckedReportTemplate underlyingReport;
        private CheckedReportEntry currentEntry;
        /// <summary>
        /// Set by every edit command and by any property change on a tracked entry or check mark
        /// text. Cleared only after OpenDesigner, EditSettings or a confirmed EditStyle saves the
        /// template.
        /// </summary>
        private bool hasChanged;
        /// <summary>
        /// Number of consecutive Sentence entries directly after the current entry, zero when
        /// nothing is selected. UpdateSentenceCount keeps it current, and GetCurrentGroup and
        /// CanMoveGroupDown read it.
        /// </summary>
        private int sentenceCount;
        /// <summary>
        /// Both flags mirror the variant code stored for the template path: the constructor decodes
        /// them and the setters encode them back.
        /// </summary>
        private bool isVariant;
        private bool isSubVariant;

        #endregion

        #region Constructors

        public CheckedReportEditorViewModel(CheckedReportTemplate underlyingReport)
        {
            // Requires a template; the check is typed with ArgumentNullException for the null
            // case.
            Release.Validate<ArgumentNullException>(underlyingReport != null, null);
            this.underlyingReport = underlyingReport;
            // Entries must be loaded before they can be subscribed to and before the first one is
            // selected below.
            this.underlyingReport.Load();
            foreach (var entry in this.underlyingReport.Entries)
            {
                // Subscribing only after Load means the loading itself does not mark the editor as
                // changed.
                this.TrackChanges(entry);
            }

            this.Title = this.underlyingReport.Title;
            // Assigning through the property rather than the field also computes sentenceCount for
            // the first entry. An empty template leaves CurrentEntry null.
            this.CurrentEntry = this.Entries.FirstOrDefault();

            var variant = CheckedReportMode.GetVariant(underlyingReport.Path);
            // variant / 10 == 1 holds for codes 10 to 19, and isSubVariant also requires a last
            // digit of 1. So 11 sets both flags, 10 sets only isVariant, and 0 sets neither.
            this.isVariant = variant / 10 == 1;
            this.isSubVariant = variant / 10 == 1 && variant % 10 == 1;
        }

        #endregion

        #region Properties

        public ObservableCollection<CheckedReportEntry> Entries
        {
            get { return this.underlyingReport.Entries; }
        }

        public string CheckMarkSubtitleFontFamily
        {
            // Read from the application configuration on every get, so raising a change for this
            // property, as EditStyle does after a style save, is enough to refresh bindings.
            get { return (string)AppConfig.GetValue("CheckedReportStyle.CheckMarkSubtitleFontFamily"); }
        }

        public CheckedReportEntry CurrentEntry
        {
            get { return this.currentEntry; }
            set
            {
                // Reference comparison; selecting the same entry again skips the recount and the
                // notifications.
                if (this.currentEntry != value)
                {
                    this.currentEntry = value;
                    // Recounted on every selection change because the group commands depend on the
                    // run of sentences below the newly selected entry.
                    this.UpdateSentenceCount();

                    this.RaisePropertyChanged("CurrentEntry");
                    // The check mark count is read from the current entry, so its binding must
                    // refresh as well.
                    this.RaisePropertyChanged("CurrentEntryCheckMarkCount");
                }
            }
        }

        public int CurrentEntryCheckMarkCount
        {
            // Falls back to 5 when nothing is selected, so the binding still gets a value.
            get { return this.CurrentEntry?.CheckMarkCount ?? 5; }
            set
            {
                if (this.CurrentEntry != null && this.CurrentEntry.CheckMarkCount != value)
                {
                    this.CurrentEntry.CheckMarkCount = value;
                    // Copies the new count to the entries directly below the current one, stopping
                    // at the first non-sentence. Example: for [Subtitle*, Sentence, Sentence,
                    // Text], setting 3 on the subtitle sets both sentences to 3 and leaves the
                    // Text entry alone.
                    for (int i = this.Entries.IndexOf(this.CurrentEntry) + 1; i < this.Entries.Count; i++)
                    {
                        if (this.Entries[i].Type != CheckedReportEntryType.Sentence)
                        {
                            break;
                        }

                        this.Entries[i].CheckMarkCount = value;
                    }

                    this.hasChanged = true;
                    this.RaisePropertyChanged("CurrentEntryCheckMarkCount");
                }
            }
        }

        public bool IsVariant
        {
            get { return this.isVariant; }
            set
            {
                if (this.isVariant != value)
                {
                    this.isVariant = value;
                    // Encodes both flags into one code: 11 when both are set, 10 when only the
                    // variant is set, and 0 whenever the variant is off. The configuration is
                    // saved at once, independent of the template's Save.
                    CheckedReportMode.SetVariant(this.underlyingReport.Path, this.isVariant ? (this.isSubVariant ? 11 : 10) : 0);
                    AppConfig.Save();
                    this.hasChanged = true;
                    this.RaisePropertyChanged("IsVariant");
                }
            }
        }

        public bool IsSubVariant
        {
            get { return this.isSubVariant; }
            set
            {
                if (this.isSubVariant != value)
                {
                    this.isSubVariant = value;
                    // Uses the same encoding as IsVariant, so toggling the sub-variant while the
                    // variant is off still writes 0.
                    CheckedReportMode.SetVariant(this.underlyingReport.Path, this.isVariant ? (this.isSubVariant ? 11 : 10) : 0);
                    AppConfig.Save();
                    this.hasChanged = true;
                    this.RaisePropertyChanged("IsSubVariant");
                }
            }
        }

        #endregion

        #region Commands

        public ICommand AddTitleCommand
        {
            get { return this.CreateOrGetCommand(this.AddTitle, null, "AddTitleCommand"); }
        }

        public ICommand AddSubtitleCommand
        {
            get { return this.CreateOrGetCommand(this.AddSubtitle, null, "AddSubtitleCommand"); }
        }

        public ICommand AddSentenceCommand
        {
            get { return this.CreateOrGetCommand(this.AddSentence, null, "AddSentenceCommand"); }
        }

        public ICommand AddSubjectCommand
        {
            get { return this.CreateOrGetCommand(this.AddSubject, null, "AddSubjectCommand"); }
        }

        public ICommand AddTextCommand
        {
            get { return this.CreateOrGetCommand(this.AddText, null, "AddTextCommand"); }
        }

        public ICommand AddSpaceCommand
        {
            // The space command maps to AddSeparator, which inserts a Space entry.
            get { return this.CreateOrGetCommand(this.AddSeparator, null, "AddSpaceCommand"); }
        }

        public ICommand AddPageBreakCommand
        {
            get { return this.CreateOrGetCommand(this.AddPageBreak, null, "AddPageBreakCommand"); }
        }

        public ICommand MoveUpEntryCommand
        {
            get { return this.CreateOrGetCommand(this.MoveUpEntry, this.CanMoveUpEntry, "MoveUpEntryCommand"); }
        }

        public ICommand MoveDownEntryCommand
        {
            get { return this.CreateOrGetCommand(this.MoveDownEntry, this.CanMoveDownEntry, "MoveDownEntryCommand"); }
        }

        public ICommand MoveGroupUpCommand
        {
            get { return this.CreateOrGetCommand(this.MoveGroupUp, this.CanMoveGroupUp, "MoveGroupUpCommand"); }
        }

        public ICommand MoveGroupDownCommand
        {
            get { return this.CreateOrGetCommand(this.MoveGroupDown, this.CanMoveGroupDown, "MoveGroupDownCommand"); }
        }

        public ICommand RemoveEntryCommand
        {
            get { return this.CreateOrGetCommand(this.RemoveEntry, this.CanRemoveEntry, "RemoveEntryCommand"); }
        }

        public ICommand OpenDesignerCommand
        {
            get { return this.CreateOrGetCommand(this.OpenDesigner, null, "OpenDesignerCommand"); }
        }

        public ICommand EditStyleCommand
        {
            get { return this.CreateOrGetCommand(this.EditStyle, null, "EditStyleCommand"); }
        }

        public ICommand EditSettingsCommand
        {
            get { return this.CreateOrGetCommand(this.EditSettings, null, "EditSettingsCommand"); }
        }

        public ICommand SetForAllSubtitlesCommand
        {
            get { return this.CreateOrGetCommand(this.SetForAllSubtitles, this.CanSetForAllSubtitles, "SetForAllSubtitlesCommand"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the report if it has changed.
        /// </summary>
        public void Save()
        {
            if (this.hasChanged)
            {
                this.underlyingReport.Save();
            }
        }

        /// <summary>
        /// Marks the view model as changed whenever the entry or its check mark texts change.
        /// </summary>
        private void TrackChanges(CheckedReportEntry entry)
        {
            entry.PropertyChanged += this.OnTrackedPropertyChanged;
            // Check mark texts are watched only on Subtitle entries, so changes to texts held by
            // other entry types do not set hasChanged.
            if (entry.Type == CheckedReportEntryType.Subtitle)
            {
                foreach (var checkMarkText in entry.CheckMarkTexts)
                {
                    checkMarkText.PropertyChanged += this.OnTrackedPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Ignores which property changed; any change on a watched entry or text marks the template
        /// as needing a save.
        /// </summary>
        private void OnTrackedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.hasChanged = true;
        }

        /// <summary>
        /// Counts from the entry after the current one up to the first non-sentence. Example: a
        /// subtitle at 2, sentences at 3, 4 and 5, and a Text at 6 give 3. A current entry at the
        /// end of the list gives 0.
        /// </summary>
        private void UpdateSentenceCount()
        {
            this.sentenceCount = 0;
            if (this.currentEntry != null)
            {
                for (int i = this.Entries.IndexOf(this.currentEntry) + 1; i < this.Entries.Count; i++)
                {
                    if (this.Entries[i].Type != CheckedReportEntryType.Sentence)
                    {
                        break;
                    }

                    this.sentenceCount++;
                }
            }
        }

        /// <summary>
        /// Inserts a new entry of the given type after the current entry and selects it.
        /// </summary>
        private CheckedReportEntry InsertEntry(string text, CheckedReportEntryType type)
        {
            // Passes the current entry as the position reference; when nothing is selected,
            // AddEntry decides the placement.
            var entry = this.underlyingReport.AddEntry(text, type, this.CurrentEntry);
            this.TrackChanges(entry);
            // Selecting the new entry makes it the anchor for the next insert, so repeated inserts
            // chain in order.
            this.CurrentEntry = entry;
            return entry;
        }

        private void AddTitle(object parameter)
        {
            this.InsertEntry(string.Empty, CheckedReportEntryType.Title);
            this.hasChanged = true;
        }

        private void AddSubtitle(object parameter)
        {
            this.InsertEntry(string.Empty, CheckedReportEntryType.Subtitle);
            this.hasChanged = true;
        }

        private void AddSentence(object parameter)
        {
            // Inserted directly rather than through InsertEntry, so the check mark count is copied
            // before the entry is selected. The CurrentEntry notification then reports the copied
            // value.
            var entry = this.underlyingReport.AddEntry(string.Empty, CheckedReportEntryType.Sentence, this.CurrentEntry);
            this.TrackChanges(entry);
            // The entry must already be in the list for the upward search to find the subtitle
            // above it. With no subtitle above, the count stays as AddEntry left it.
            var subtitle = this.FindPrecedingSubtitle(entry);
            if (subtitle != null)
            {
                entry.CheckMarkCount = subtitle.CheckMarkCount;
            }

            this.CurrentEntry = entry;
            this.hasChanged = true;
        }

        private void AddSubject(object parameter)
        {
            var viewModel = new SubjectSelectionViewModel(1, true, false, true);
            var view = new SubjectSelectionView();
            // Returns without changes unless the dialog is confirmed and at least one subject is
            // selected.
            if (Dialog.Show(viewModel, view, "Einfügen", "Nicht einfügen", true, null) != DialogResult.Positive ||
                !viewModel.Subjects.Any(s => s.IsSelected))
            {
                return;
            }

            // Inserts a leading space, then for each selected subject a title line, a bracketed
            // placeholder and a space. For subjects A and B the result is Space, "A:", "[A]",
            // Space, "B:", "[B]", Space. Each insert selects the new entry, so this order holds.
            this.AddSeparator(null);
            foreach (var subject in viewModel.Subjects)
            {
                if (!subject.IsSelected)
                {
                    continue;
                }

                this.InsertEntry(subject.Object.Title + ":", CheckedReportEntryType.SubjectTitle);
                this.InsertEntry("[" + subject.Object.Title + "]", CheckedReportEntryType.SubjectText);
                this.AddSeparator(null);
            }

            this.hasChanged = true;
        }

        private void AddText(object parameter)
        {
            this.InsertEntry(string.Empty, CheckedReportEntryType.Text);
            this.hasChanged = true;
        }

        private void AddSeparator(object parameter)
        {
            this.InsertEntry(string.Empty, CheckedReportEntryType.Space);
            this.hasChanged = true;
        }

        private void AddPageBreak(object parameter)
        {
            // Surrounds the page break with a space on each side, then selects the break itself
            // rather than the trailing space.
            this.AddSeparator(parameter);
            var pageBreak = this.InsertEntry(string.Empty, CheckedReportEntryType.PageBreak);
            this.AddSeparator(parameter);
            this.CurrentEntry = pageBreak;
            this.hasChanged = true;
        }

        private void MoveUpEntry(object parameter)
        {
            var index = this.Entries.IndexOf(this.CurrentEntry);
            var entry = this.Entries[index];
            // Moving changes the neighbours of the selected entry, so the sentence run is
            // recounted right after.
            this.Entries.Move(index, index - 1);
            this.UpdateSentenceCount();
            // A moved sentence adopts the count of the nearest subtitle above its new position. So
            // a sentence moved above its own subtitle takes the count of the subtitle before that
            // one.
            var subtitle = this.FindPrecedingSubtitle(entry);
            if (subtitle != null && entry.Type == CheckedReportEntryType.Sentence)
            {
                entry.CheckMarkCount = subtitle.CheckMarkCount;
            }

            this.hasChanged = true;
        }

        private bool CanMoveUpEntry(object parameter)
        {
            if (this.CurrentEntry == null)
            {
                return false;
            }

            var index = this.Entries.IndexOf(this.CurrentEntry);
            // True for any index from 1 to the last. The first entry and an entry not in the list
            // (index -1) are rejected.
            return index > 0 && index <= this.Entries.Count - 1;
        }

        private void MoveGroupUp(object parameter)
        {
            // Moves each group member up by one, front first, which carries the single entry above
            // the group to just below it. Example: subtitle at 3, sentences at 4 and 5, entry X at
            // 2; the moves 3→2, 4→3, 5→4 leave X at 5.
            foreach (var entry in this.GetCurrentGroup())
            {
                var index = this.Entries.IndexOf(entry);
                this.Entries.Move(index, index - 1);
            }

            this.hasChanged = true;
        }

        private bool CanMoveGroupUp(object parameter)
        {
            // Group moves apply only when a subtitle is selected. Its group is the subtitle plus
            // the sentenceCount sentences after it.
            if (this.CurrentEntry == null || this.CurrentEntry.Type != CheckedReportEntryType.Subtitle)
            {
                return false;
            }

            return this.Entries.IndexOf(this.CurrentEntry) > 0;
        }

        private void MoveDownEntry(object parameter)
        {
            var index = this.Entries.IndexOf(this.CurrentEntry);
            var entry = this.Entries[index];
            this.Entries.Move(index, index + 1);
            this.UpdateSentenceCount();
            // Same adoption rule as MoveUpEntry: a sentence moved below a different subtitle takes
            // that subtitle's count.
            var subtitle = this.FindPrecedingSubtitle(entry);
            if (subtitle != null && entry.Type == CheckedReportEntryType.Sentence)
            {
                entry.CheckMarkCount = subtitle.CheckMarkCount;
            }

            this.hasChanged = true;
        }

        private bool CanMoveDownEntry(object parameter)
        {
            if (this.CurrentEntry == null)
            {
                return false;
            }

            var index = this.Entries.IndexOf(this.CurrentEntry);
            // True for every index except the last; -1 for an entry not in the list is rejected.
            return index >= 0 && index < this.Entries.Count - 1;
        }

        private void MoveGroupDown(object parameter)
        {
            var group = this.GetCurrentGroup();
            // Reversed so the last member moves first; moving the subtitle first would only swap
            // it with its own first sentence. Example: group at 2 to 5 and entry X at 6; the moves
            // 5→6, 4→5, 3→4, 2→3 leave X at 2.
            group.Reverse();
            foreach (var entry in group)
            {
                var index = this.Entries.IndexOf(entry);
                this.Entries.Move(index, index + 1);
            }

            this.hasChanged = true;
        }

        private bool CanMoveGroupDown(object parameter)
        {
            if (this.CurrentEntry == null || this.CurrentEntry.Type != CheckedReportEntryType.Subtitle)
            {
                return false;
            }

            // Requires an entry below the whole group. Example: a subtitle at 2 with 3 sentences
            // in a list of 7 gives 2 + 3 + 1 = 6 < 7, so the entry at 6 can pass above the group.
            // In a list of 6 the group already ends the list.
            return this.Entries.IndexOf(this.CurrentEntry) + this.sentenceCount + 1 < this.Entries.Count;
        }

        /// <summary>
        /// Gets the current entry together with the sentences following it.
        /// </summary>
        private List<CheckedReportEntry> GetCurrentGroup()
        {
            // Relies on sentenceCount matching the current entry, which the CurrentEntry setter
            // and the single-entry moves keep in step.
            var index = this.Entries.IndexOf(this.CurrentEntry);
            var group = new List<CheckedReportEntry> { this.CurrentEntry };
            for (int i = index + 1; i < index + 1 + this.sentenceCount; i++)
            {
                group.Add(this.Entries[i]);
            }

            return group;
        }

        private void RemoveEntry(object parameter)
        {
            // Removing a sentence asks first, warning that the checkbox column data for this
            // sentence is removed for all students.
            if (this.CurrentEntry.Type == CheckedReportEntryType.Sentence &&
                !Dialog.ShowQuestion("Möchten Sie den markierten Satz entfernen?", "Die zu diesem Satz gehörigen Daten der Ankreuzspalten werden für alle Schüler entfernt.", "Entfernen", "Nicht entfernen", false))
            {
                return;
            }

            // Titles, subtitles and subject texts get a plain confirmation; every other type is
            // removed without asking.
            if (this.CurrentEntry.Type == CheckedReportEntryType.Title ||
                this.CurrentEntry.Type == CheckedReportEntryType.Subtitle ||
                this.CurrentEntry.Type == CheckedReportEntryType.SubjectText)
            {
                if (!Dialog.ShowQuestion("Möchten Sie den markierten Eintrag entfernen?", null, "Entfernen", "Nicht entfernen", false))
                {
                    return;
                }
            }

            // The index is captured before removal so the selection can move to whichever entry
            // slides into the same slot.
            var index = this.Entries.IndexOf(this.CurrentEntry);
            this.underlyingReport.RemoveEntry(this.CurrentEntry.Id);
            // Example: removing index 4 of 5 entries leaves 4, so index 4 is out of range and the
            // entry at 3 is selected. Removing index 1 selects the entry that moved up to 1.
            if (index < this.Entries.Count)
            {
                this.CurrentEntry = this.Entries[index];
            }
            else if (index - 1 >= 0)
            {
                this.CurrentEntry = this.Entries[index - 1];
            }

            this.hasChanged = true;
        }

        private bool CanRemoveEntry(object parameter)
        {
            return this.CurrentEntry != null;
        }

        private void OpenDesigner(object parameter)
        {
            // Pending edits are saved first so the designer opens the current state of the file.
            if (this.hasChanged)
            {
                this.underlyingReport.Save();
                this.hasChanged = false;
            }

            // The designer works on a separate FileTemplate loaded from the same path, not on
            // underlyingReport.
            var template = new FileTemplate(this.underlyingReport.Path);
            // The wait dialog covers only the load and the student data source setup, and is
            // disposed before the designer is shown.
            using (new WaitDialog("Die Vorlage wird zur Bearbeitung geöffnet...", null, true))
            {
                template.Load();
                TemplateCategory.InitStudentDataSource(template);
            }

            template.ShowDesigner();
            // Once ShowDesigner returns, the template is re-read from its path and its entries are
            // subscribed again.
            this.underlyingReport.Reload(this.underlyingReport.Path);
            foreach (var entry in this.underlyingReport.Entries)
            {
                this.TrackChanges(entry);
            }
        }

        private void EditStyle(object parameter)
        {
            var viewModel = new CheckedReportStyleViewModel(this.underlyingReport.Style);
            var view = new CheckedReportStyleView();
            // GetValueOrDefault treats a null result like a cancel. Only a positive close saves
            // the style and the template and clears hasChanged.
            Action<bool?> onClosed = result =>
            {
                if (result.GetValueOrDefault())
                {
                    this.underlyingReport.Style.Save();
                    this.underlyingReport.Save();
                    // Makes bindings re-read the font family from the configuration.
                    this.RaisePropertyChanged("CheckMarkSubtitleFontFamily");
                    this.hasChanged = false;
                }
            };

            var window = new ChildWindow(viewModel, view, "Übernehmen", "Nicht übernehmen", onClosed);
            window.ShowModal();
        }

        private void EditSettings(object parameter)
        {
            // Pending edits are saved first because the close handler reloads the template from
            // its path.
            if (this.hasChanged)
            {
                this.underlyingReport.Save();
                this.hasChanged = false;
            }

            var viewModel = new CheckedReportCreationViewModel(false);
            var view = new CheckedReportCreationView();
            viewModel.Legend = this.underlyingReport.Legend;
            viewModel.LegendStyle = this.underlyingReport.LegendStyle;
            // Runs regardless of the result. It applies the legend and legend style, saves,
            // reloads and subscribes the entries again, and leaves hasChanged cleared.
            Action<bool?> onClosed = result =>
            {
                this.underlyingReport.SetLegend(viewModel.Legend, viewModel.LegendStyle);
                this.underlyingReport.Save();
                this.underlyingReport.Reload(this.underlyingReport.Path);
                foreach (var entry in this.underlyingReport.Entries)
                {
                    this.TrackChanges(entry);
                }

                this.hasChanged = false;
            };

            var window = new ChildWindow(viewModel, view, "Schließen", null, onClosed);
            window.ShowModal();
        }

        private void SetForAllSubtitles(object parameter)
        {
            if (!Dialog.ShowQuestion("Möchten Sie diese Ankreuzoption für alle Untertitel?", null, "Ja, für alle", "Nein, abbrechen", false))
            {
                return;
            }

            // Copies the selected subtitle's check mark count to every other Subtitle and Sentence
            // entry. For subtitles it also copies each check mark text's text, width and colour,
            // matched by position.
            foreach (var entry in this.Entries)
            {
                if (entry == this.CurrentEntry)
                {
                    continue;
                }

                if (entry.Type != CheckedReportEntryType.Subtitle && entry.Type != CheckedReportEntryType.Sentence)
                {
                    continue;
                }

                entry.CheckMarkCount = this.CurrentEntry.CheckMarkCount;
                if (entry.Type == CheckedReportEntryType.Subtitle)
                {
                    for (int i = 0; i < entry.CheckMarkTexts.Count; i++)
                    {
                        entry.CheckMarkTexts[i].Text = this.CurrentEntry.CheckMarkTexts[i].Text;
                        entry.CheckMarkTexts[i].WidthF = this.CurrentEntry.CheckMarkTexts[i].WidthF;
                        entry.CheckMarkTexts[i].Color = this.CurrentEntry.CheckMarkTexts[i].Color;
                    }
                }
            }
        }

        private bool CanSetForAllSubtitles(object parameter)
        {
            return this.CurrentEntry != null && this.CurrentEntry.Type == CheckedReportEntryType.Subtitle;
        }

        /// <summary>
        /// Finds the nearest subtitle above the given entry.
        /// </summary>
        private CheckedReportEntry FindPrecedingSubtitle(CheckedReportEntry entry)
        {
            // Searches upward from the slot above the entry. An entry not in the list starts at -2
            // and yields null, as does an entry with no subtitle above it.
            for (int i = this.Entries.IndexOf(entry) - 1; i >= 0; i--)
            {
                var candidate = this.Entries[i];
                if (candidate.Type == CheckedReportEntryType.Subtitle)
                {
                    return candidate;
                }
            }

            return null;
        }

        #endregion
    }
}
