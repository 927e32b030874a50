/*
 * Gives a TextBox a context menu with the standard editing commands that is rebuilt on each
 * opening, with spelling entries placed first whenever the caret sits in a flagged word. The two
 * static commands serve every text box because each menu passes its text box as the command
 * parameter. Adding a word appends it through WindowsSpellCheck and then ignores the error in that
 * box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Framework;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Engine.UI.Views;
namespace Jalbebex.Ttg.Engine.Extensions
{
    public static class TextBoxExtension
    {
        /// <summary>
        /// Serializes dictionary appends from AddToDictionary within this process.
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// One instance serves all text boxes; the handler gets its target from the command
        /// parameter.
        /// </summary>
        private static readonly ICommand addToDictionaryCommand = new RelayCommand(AddToDictionary, null, "Hinzufügen zum Wörterbuch");
        private static readonly ICommand startSpellCheckCommand = new RelayCommand(StartSpellCheck, null, "Rechtschreibprüfung...");
        #region Methods

        /// <summary>
        /// Assigns an extended <see cref="ContextMenu"/> to a <see cref="TextBox"/>.
        /// </summary>
        /// <param name="self">The <see cref="TextBox"/> to assign.</param>
        public static void AssignExtendedContextMenu(this TextBox self)
        {
            Release.Validate<System.ArgumentNullException>(self != null);
            // Assigning a menu now gives the box one before any opening event; the handler then
            // rebuilds it so the spelling entries match the caret position at the moment the menu
            // opens.
            self.ContextMenu = GetExtendedContextMenu(self);
            self.ContextMenuOpening += delegate
                                       {
                                           self.ContextMenu = GetExtendedContextMenu(self);
                                       };
        }

        /// <summary>
        /// Builds new menu and item instances on every call, so each rebuilt menu can take inserted
        /// spelling entries without sharing items.
        /// </summary>
        private static ContextMenu GetContextMenu()
        {
            var contextMenu = new ContextMenu();

            var undoItem = new MenuItem { Header = "Rückgängig", Command = ApplicationCommands.Undo };
            contextMenu.Items.Add(undoItem);
            var redoItem = new MenuItem { Header = "Wiederholen", Command = ApplicationCommands.Redo };
            contextMenu.Items.Add(redoItem);

            var separator = new Separator();
            contextMenu.Items.Add(separator);

            var cutItem = new MenuItem { Header = "Ausschneiden", Command = ApplicationCommands.Cut };
            contextMenu.Items.Add(cutItem);
            var copyItem = new MenuItem { Header = "Kopieren", Command = ApplicationCommands.Copy };
            contextMenu.Items.Add(copyItem);
            var pasteItem = new MenuItem { Header = "Einfügen", Command = ApplicationCommands.Paste };
            contextMenu.Items.Add(pasteItem);
            var deleteItem = new MenuItem { Header = "Löschen", Command = ApplicationCommands.Delete };
            contextMenu.Items.Add(deleteItem);

            separator = new Separator();
            contextMenu.Items.Add(separator);

            var selectAllItem = new MenuItem { Header = "Alles markieren", Command = ApplicationCommands.SelectAll };
            contextMenu.Items.Add(selectAllItem);

            return contextMenu;
        }

        private static ContextMenu GetExtendedContextMenu(TextBox textBox)
        {
            var contextMenu = GetContextMenu();

            // The entries depend on the caret, not the mouse; outside a flagged word
            // GetSpellingError yields null and the plain menu is returned.
            var caretIndex = textBox.CaretIndex;
            // index is the next slot at the top; with two suggestions the slots are 0 and 1
            // suggestions, 2 separator, 3 ignore all, 4 add, 5 separator, 6 spell check, 7
            // separator, and Undo moves to 8.
            var index = 0;
            var spellingError = textBox.GetSpellingError(caretIndex);
            if (spellingError != null)
            {
                foreach (var suggestion in spellingError.Suggestions)
                {
                    // The explicit CommandTarget sends the correction to this text box, and the
                    // suggestion text is the replacement.
                    var suggestionItem = new MenuItem
                    {
                        Header = suggestion,
                        Command = EditingCommands.CorrectSpellingError,
                        CommandParameter = suggestion,
                        CommandTarget = textBox,
                        FontWeight = FontWeights.Bold
                    };

                    contextMenu.Items.Insert(index, suggestionItem);
                    index += 1;
                }

                // index still 0 means there were no suggestions, so a grey placeholder without a
                // command takes the first slot.
                if (index == 0)
                {
                    var noSuggestionsItem = new MenuItem
                    {
                        Header = "Keine Vorschläge zur Rechtschreibung",
                        Foreground = Brushes.Gray
                    };

                    contextMenu.Items.Insert(index, noSuggestionsItem);
                    index += 1;
                }

                var separator = new Separator();
                contextMenu.Items.Insert(index, separator);
                index += 1;

                var ignoreAllItem = new MenuItem
                {
                    Header = "Alle ignorieren",
                    Command = EditingCommands.IgnoreSpellingError,
                    CommandTarget = textBox
                };
                contextMenu.Items.Insert(index, ignoreAllItem);
                index += 1;
                // Passes the text box itself, since AddToDictionary reads the flagged word from
                // its caret.
                var addToDictionaryItem = new MenuItem
                {
                    Header = "Hinzufügen zum Wörterbuch",
                    Command = addToDictionaryCommand,
                    CommandParameter = textBox
                };
                contextMenu.Items.Insert(index, addToDictionaryItem);
                index += 1;
                separator = new Separator();
                contextMenu.Items.Insert(index, separator);
                index += 1;
                var spellCheckItem = new MenuItem
                {
                    Header = "Rechtschreibprüfung...",
                    Command = startSpellCheckCommand,
                    CommandParameter = textBox
                };
                contextMenu.Items.Insert(index, spellCheckItem);
                index += 1;
                separator = new Separator();
                contextMenu.Items.Insert(index, separator);
            }

            return contextMenu;
        }

        /// <summary>
        /// Recomputes the word at execution time from the error's start and length at the caret;
        /// for example, start 8 and length 5 give Text.Substring(8, 5).
        /// </summary>
        private static void AddToDictionary(object parameter)
        {
            var textBox = (TextBox)parameter;
            var caretIndex = textBox.CaretIndex;
            var spellingErrorStart = textBox.GetSpellingErrorStart(caretIndex);
            var spellingErrorLength = textBox.GetSpellingErrorLength(caretIndex);
            var word = textBox.Text.Substring(spellingErrorStart, spellingErrorLength);

            lock (lockObject)
                WindowsSpellCheck.AddWord(word);

            // Ignoring the error clears the marking for that word in this text box straight away.
            EditingCommands.IgnoreSpellingError.Execute(null, textBox);
        }

        private static void StartSpellCheck(object parameter)
        {
            var viewModel = new SpellCheckViewModel((TextBox)parameter);
            // The dialog opens only when StartSpellCheck returns true.
            if (viewModel.StartSpellCheck())
            {
                var view = new SpellCheckView();
                Dialog.Show(viewModel, view, Ttg.Text.Resources.Strings.Close);
            }
        }

        #endregion
    }
}
