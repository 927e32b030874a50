/*
 * Shows a popup of text modules next to a TextBox and inserts the clicked one at the caret. The
 * list holds modules whose Flag equals ColorGroup and, when a TextModulePanel is set, whose packet
 * and category match the panel's current ones; it is sorted by text and deduplicated by text.
 * OnAttached builds the popup and list once, and Invoke reopens the popup and re-runs the query. A
 * left click inserts and selects the module. A right click asks for confirmation, then moves the
 * module to group "1" and saves it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Actions
{
    /// <summary>
    /// Target is the TextBox that receives the text. AssociatedObject is where the popup is placed,
    /// and its Tag may carry a Student.
    /// </summary>
    public sealed class ShowFavoriteTextModules : TargetedTriggerAction<TextBox>
    {
        #region --- DependencyProperties ---

        /// <summary>
        /// Compared for equality with each module's Flag whenever the list query runs.
        /// </summary>
        public static readonly DependencyProperty ColorGroupProperty = 
            DependencyProperty.Register("ColorGroup", typeof(int?), typeof(ShowFavoriteTextModules), new FrameworkPropertyMetadata(TextModuleFlag.None));

        public int? ColorGroup
        {
            get { return (int?)GetValue(ColorGroupProperty); }
            set { SetValue(ColorGroupProperty, value); }
        }

        /// <summary>
        /// When false, the module's raw text is inserted even if a student is known. When true (the
        /// default), the module is evaluated for the student.
        /// </summary>
        public static readonly DependencyProperty ConvertProperty =
            DependencyProperty.Register("Convert", typeof(bool), typeof(ShowFavoriteTextModules), new FrameworkPropertyMetadata(true));

        public bool Convert
        {
            get { return (bool)GetValue(ConvertProperty); }
            set { SetValue(ConvertProperty, value); }
        }

        /// <summary>
        /// When null, the packet and category test is skipped, so every module of the colour group
        /// is listed.
        /// </summary>
        public static readonly DependencyProperty TextModulePanelProperty =
            DependencyProperty.Register("TextModulePanel", typeof(TextModulePanelViewModel), typeof(ShowFavoriteTextModules), new FrameworkPropertyMetadata(null));

        public TextModulePanelViewModel TextModulePanel
        {
            get { return (TextModulePanelViewModel)GetValue(TextModulePanelProperty); }
            set { SetValue(TextModulePanelProperty, value); }
        }

        #endregion
        #region --- Private fields ---

        /// <summary>
        /// Created in OnAttached and reused by each Invoke. Invoke and the click handlers need the
        /// action to be attached first.
        /// </summary>
        private Popup popup;
        private ListBox listBox;

        #endregion
        #region --- Protected methods ---

        /// <summary>
        /// StaysOpen false closes the popup when the user clicks outside it. The LINQ query is
        /// deferred, so it reads TextModulePanel and ColorGroup when the ListBox enumerates it, not
        /// at attach time.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // 1. PopUp erzeugen:
            popup = new Popup
            {
                PlacementTarget = AssociatedObject,
                StaysOpen = false,
                MaxWidth = 600
            };

            // 2. TextModulListTemplate an die PopUp anhängen
            listBox = new ListBox
            {
                ItemsSource = TextModule.Repository
                    .Where(t => (TextModulePanel == null || TextModulePanel.CurrentPacket == t.Packet && TextModulePanel.CurrentCategory == t.Category) && t.Flag == ColorGroup)
                    .OrderBy(t => t.Text)
                    .Distinct(new TextModuleTextEqualityComparer()),
                Style = (Style)Application.Current.Resources["TextModuleListStyle"]
            };

            // 3. EventHandler an die ListBox hängen
            listBox.MouseLeftButtonUp += ListBoxMouseLeftButtonUp;
            listBox.MouseRightButtonUp += ListBoxMouseRightButtonUp;

            popup.Child = listBox;
        }

        /// <summary>
        /// Only the handlers are removed; the popup and list objects stay referenced.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // 1. EventHandler von der ListBox abhängen
            listBox.MouseLeftButtonUp -= ListBoxMouseLeftButtonUp;
            listBox.MouseRightButtonUp -= ListBoxMouseRightButtonUp;
        }

        /// <summary>
        /// Turning IsOpen off and on again forces a fresh open even if the popup was already
        /// showing.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            popup.IsOpen = true;

            // Neue Texte aufnehmen
            popup.IsOpen = false;
            popup.IsOpen = true;
            // Because && binds tighter than ||, the filter reads "no panel, or both packet and
            // category match", and in either case the Flag must equal ColorGroup.
            listBox.ItemsSource = TextModule.Repository
                .Where(t => (TextModulePanel == null || TextModulePanel.CurrentPacket == t.Packet && TextModulePanel.CurrentCategory == t.Category) && t.Flag == ColorGroup)
                .OrderBy(t => t.Text)
                .Distinct(new TextModuleTextEqualityComparer());
        }

        #endregion
        #region --- Private methods ---

        /// <summary>
        /// Clicks that land on no module item insert nothing but still close the popup.
        /// </summary>
        private void ListBoxMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 1. Selektiertes TextModul an AssociatedObject anhängen und dem passenden Report übergeben. 
            if (listBox.SelectedItem is TextModule)
            {
                var textModule = (TextModule)listBox.SelectedItem;
                var element = (FrameworkElement)AssociatedObject;
                // A Student in the associated element's Tag takes precedence; otherwise the active
                // student is used, which may also be null.
                var student = element.Tag is Student ? (Student)element.Tag : Data.Active.Student;

                // The length before insertion is kept so the number of inserted characters,
                // including any padding spaces, can be measured afterwards.
                int textLength = Target.Text.Length;

                // Text vor dem Einfügeprozess deselektieren und Caret positionieren
                if (Target.SelectionLength > 0)
                {
                    // The caret is moved past the selection so the module is inserted after it
                    // instead of replacing it. For example, in "Hello world" with "world" selected
                    // (start 6, length 5), clearing the selection leaves the caret at 6, and
                    // adding 5 moves it to 11.
                    int selectionLength = Target.SelectionLength;
                    Target.SelectionLength = 0;
                    Target.CaretIndex += selectionLength;
                }

                // Text einfügen
                InsertTextModule(textModule, student);

                // Text nachträglich selektieren
                int insertedTextLength = Target.Text.Length - textLength;
                // The caret ends just after the inserted text, so the selection starts that many
                // characters before it. For example, with 10 characters growing to 17, the last 7
                // characters before the caret are selected.
                if (insertedTextLength > 0)
                {
                    int insertedTextStart = Target.CaretIndex;
                    Target.SelectionStart = insertedTextStart - insertedTextLength;
                    Target.SelectionLength = insertedTextLength;
                }
            }

            popup.IsOpen = false;
        }

        /// <summary>
        /// Changes the clicked module's group to "1" after confirmation and saves it. It does not
        /// insert any text.
        /// </summary>
        private void ListBoxMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (listBox.SelectedItem is TextModule)
            {
                var textModule = (TextModule)listBox.SelectedItem;

                var result = Engine.UI.Dialog.ShowQuestion(
                    "Möchten Sie den Textbaustei aus der Farbgruppe entfernen?",
                    "Der Textbaustein bleibt erhalten, ist anschließend Gruppe \"1\" zugeordnet.",
                    "Entfernen",
                    "Nicht entfernen",
                    false);

                // Declining returns before the popup is closed, so the popup stays open.
                if (!result)
                    return;

                textModule.Group = "1";
                textModule.Save();
            }

            popup.IsOpen = false;
        }

        /// <summary>
        /// Puts the module's text at the caret, or replaces an empty or whitespace-only box. It
        /// adds a space on either side where the neighbouring character is not whitespace.
        /// </summary>
        private void InsertTextModule(TextModule textModule, Student student = null)
        {
            string prefix = Target.Text;

            // The raw text falls back to an empty string, so only Evaluate can yield null here.
            string txt = student == null || !Convert
                ? textModule.Text ?? string.Empty
                : textModule.Evaluate(student, true);

            // A null evaluation result inserts nothing, and the caller then sees no length change
            // and selects nothing.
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

                // Example: in "Gutgemacht" with the caret at 3, both 't' before and 'g' after are
                // non-whitespace. "sehr" becomes " sehr ", which gives "Gut sehr gemacht", and the
                // caret moves to 3 + 6 = 9.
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
