/*
 * Shows a popup of recently used text modules beside a TextBox and inserts the clicked one at the
 * caret. The inserted text is then selected, and the module is recorded in the recently used list
 * again. The text is evaluated for a Student found in the associated element's Tag. Without one,
 * the raw text is inserted, with no fallback to the active student.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Actions
{
    public sealed class ShowLastUsedTextModules : TargetedTriggerAction<TextBox>
    {
        #region --- Private fields ---

        private Popup _popup;
        private ListBox _listBox;

        #endregion
        #region --- Protected methods ---

        /// <summary>
        /// ItemsSource is bound once to Data.RecentlyUsed.TextModules and is never reassigned by
        /// Invoke.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // 1. PopUp erzeugen:
            _popup = new Popup
            {
                PlacementTarget = AssociatedObject,
                StaysOpen = false,
                MaxWidth = 600
            };

            // 2. TextModulListTemplate an die PopUp anhängen
            _listBox = new ListBox
            {
                ItemsSource = Data.RecentlyUsed.TextModules,
                Style = (Style)Application.Current.Resources["TextModuleListStyle"]
            };

            // 3. EventHandler an die ListBox hängen
            _listBox.MouseUp += ListBoxMouseUp;
            _popup.Child = _listBox;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // 1. EventHandler von der ListBox abhängen
            _listBox.MouseUp -= ListBoxMouseUp;
        }

        /// <summary>
        /// Toggling IsOpen off and on reopens the popup even when it is already showing; unlike the
        /// favourites action, no new query is assigned.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            _popup.IsOpen = true;

            // Neue Texte aufnehmen
            _popup.IsOpen = false;
            _popup.IsOpen = true;
        }

        #endregion
        #region --- Private methods ---

        private void ListBoxMouseUp(object sender, MouseButtonEventArgs e)
        {
            // 1. Selektiertes TextModul an AssociatedObject anhängen und dem passenden Report übergeben. 
            if (_listBox.SelectedItem is TextModule)
            {
                var textModule = (TextModule)_listBox.SelectedItem;
                var element = (FrameworkElement)AssociatedObject;
                // Without a Student tag, InsertTextModule inserts the module's raw text.
                var student = element.Tag is Student ? (Student)element.Tag : null;

                int textLength = Target.Text.Length;

                // Text vor dem Einfügeprozess deselektieren und Caret positionieren
                if (Target.SelectionLength > 0)
                {
                    // The caret jumps past the selection so the selected text is kept and the
                    // module is inserted after it. For example, a selection at 4 with length 3
                    // leaves the caret at 7.
                    int selectionLength = Target.SelectionLength;
                    Target.SelectionLength = 0;
                    Target.CaretIndex += selectionLength;
                }

                // Text einfügen
                InsertTextModule(textModule, student);

                // Text nachträglich selektieren
                int insertedTextLength = Target.Text.Length - textLength;
                // The difference in length includes padding spaces. Since the caret ends after the
                // insertion, the selection starts insertedTextLength characters before it.
                if (insertedTextLength > 0)
                {
                    int insertedTextStart = Target.CaretIndex;
                    Target.SelectionStart = insertedTextStart - insertedTextLength;
                    Target.SelectionLength = insertedTextLength;
                }

                // Text zu LastUsed hinzufügen
                Data.RecentlyUsed.AddTextModule(textModule);
            }

            // The module is recorded as used only when one was selected; the popup closes in every
            // case.
            _popup.IsOpen = false;
        }

        private void InsertTextModule(TextModule textModule, Student student = null)
        {
            string prefix = Target.Text;

            // Raw text falls back to an empty string, so a null result can only come from
            // Evaluate, and then nothing is inserted.
            string txt = student == null
                ? textModule.Text ?? string.Empty
                : textModule.Evaluate(student, true);

            if (txt == null)
                return;

            if (string.IsNullOrWhiteSpace(prefix))
            {
                Target.SelectAll();
                Target.SelectedText = txt;
                Target.Focus();
                Target.CaretIndex = txt.Length;
            }
            else
            {
                int index = Target.CaretIndex;

                // Example: in "gut" with the caret at 3, 't' is not whitespace and nothing follows
                // it, so "so" becomes " so" and the caret moves to 3 + 3 = 6.
                if (index > 0 && !char.IsWhiteSpace(prefix[index - 1]))
                {
                    txt = " " + txt;
                }

                if (index < prefix.Length && !char.IsWhiteSpace(prefix[index]))
                {
                    txt += " ";
                }

                Target.SelectedText = txt;
                Target.Focus();
                Target.CaretIndex = index + txt.Length;
            }
        }

        #endregion
    }
}
