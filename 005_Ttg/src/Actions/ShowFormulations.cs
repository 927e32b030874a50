/*
 * Attaches a popup to a TextBox that lists five stored formulations above an edit button. Clicking
 * an entry inserts it at the caret with space padding. The button opens a modal editor on a new
 * FormulationsViewModel; on a true result it saves Formulations.Instance and reloads the list. The
 * popup, panel, list and button are built once in OnAttached and shared by every Invoke.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.ViewModels;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.Actions
{
    public sealed class ShowFormulations : TargetedTriggerAction<TextBox>
    {
        #region --- Private fields ---

        private Popup popup;
        /// <summary>
        /// Holds the list above the button as the popup's single child.
        /// </summary>
        private StackPanel stackPanel;
        /// <summary>
        /// Filled through Items rather than ItemsSource, so FillListBox can clear it and add
        /// entries again.
        /// </summary>
        private ListBox listBox;
        private Button button;

        #endregion
        #region --- Protected methods ---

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

            stackPanel = new StackPanel();

            // 2. ListBox für das PopUp anlegen
            listBox = new ListBox
            {
                Style = (Style)Application.Current.Resources["AEListStyle"]
            };

            button = new Button
            {
                Padding = new Thickness(2, 0, 2, 0),
                Height = 24,
                Content = "Formulierungen bearbeiten"
            };

            // 3. Formulierungen ins Popup laden
            FillListBox();

            // 4. EventHandler an den Button (oder ListBox) hängen
            listBox.MouseUp += ListBoxMouseUp;
            button.Click += ButtonClick;

            // The order of adding puts the list above the button.
            stackPanel.Children.Add(listBox);
            stackPanel.Children.Add(button);

            popup.Child = stackPanel;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // 1. EventHandler vom Button abhängen
            listBox.MouseUp -= ListBoxMouseUp;
            button.Click -= ButtonClick;
        }

        protected override void Invoke(object parameter)
        {
            popup.IsOpen = true;
        }

        #endregion
        #region --- Private methods ---

        /// <summary>
        /// A SelectedIndex below 0 means no entry is chosen, such as after a click on empty list
        /// space. The popup closes either way.
        /// </summary>
        private void ListBoxMouseUp(object sender, MouseButtonEventArgs e)
        {
            // 1. Selektierten Formulierung an AssociatedObject anhängen
            if (listBox.SelectedIndex >= 0)
            {
                string text = (string)listBox.Items[listBox.SelectedIndex];
                InsertText(text);
            }

            popup.IsOpen = false;
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // 1. ChildWindow anlegen
            var formulationsViewModel = new FormulationsViewModel();
            var formulationsView = new FormulationsView();

            // A null dialog result counts as cancel through "?? false", so only an explicit true
            // saves the formulations and refreshes the list.
            var callback = new System.Action<bool?>((result) =>
            {
                // 1. ChildWindowCallback auslösen
                if (result ?? false)
                {
                    // 1. Formulierungen speichern:
                    Formulations.Instance.Save();

                    // 2. Formulierungen ins Popup laden
                    FillListBox();
                }
            });

            var window = new ChildWindow(formulationsViewModel, formulationsView, Strings.Save, Strings.Cancel, callback);
            window.ShowModal();

            popup.IsOpen = false;
        }

        /// <summary>
        /// Uses the same padding rule as the text-module actions. For example, with "abc" and the
        /// caret at 3, there is a letter before the caret and nothing after it, so "x" becomes " x"
        /// and the caret ends at 3 + 2 = 5.
        /// </summary>
        private void InsertText(string text)
        {
            string prefix = Target.Text;
            string txt = text;

            // An empty or whitespace-only box has its whole content replaced, and the caret goes
            // to the end of the new text.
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

        /// <summary>
        /// Clearing first keeps a reload after editing from duplicating entries. Formulations A to
        /// E always take list positions 0 to 4.
        /// </summary>
        private void FillListBox()
        {
            listBox.Items.Clear();
            listBox.Items.Add(Formulations.Instance.A);
            listBox.Items.Add(Formulations.Instance.B);
            listBox.Items.Add(Formulations.Instance.C);
            listBox.Items.Add(Formulations.Instance.D);
            listBox.Items.Add(Formulations.Instance.E);
        }

        #endregion
    }
}
