using System;
using System.Linq;
using System.Windows.Controls;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Framework
{
    /// <summary>
    /// Extension methods for the <see cref="TextModule"/> type.
    /// </summary>
    public static class TextModuleExtensions
    {
        /// <summary>
        /// Inserts the evaluated text module at the caret, replacing any selection. Nothing is
        /// inserted when the placeholder dialog is canceled.
        /// </summary>
        public static void InsertIntoTextBox(this TextModule textModule, TextBox textBox, Student student)
        {
            string oldText = textBox.Text;
            var evaluatedText = Evaluate(textModule.Text, student, out bool dialogCanceled);
            if (dialogCanceled)
            {
                return;
            }

            // Read after Evaluate, because the placeholder dialog can run in between.
            int caretIndex = textBox.CaretIndex;
            if (string.IsNullOrWhiteSpace(oldText))
            {
                // HACK: The current control state is destroyed when the user selects a text module
                // in another application, e.g. Internet Explorer. When the user comes back to TTG,
                // the text boxes lose their text. Therefore in this case we insert the text
                // at the beginning of the text box.
                textBox.SelectAll();
                textBox.SelectedText = evaluatedText;
                textBox.Focus();
                // The caret goes after the inserted text.
                textBox.CaretIndex = evaluatedText.Length;

                return;
            }

            // NOTE: We only add spaces at the start and end of the 
            // text module code if there's not already a space present,
            // because we don't want multiple spaces between words.
            if ((caretIndex > 0) && !Char.IsWhiteSpace(oldText[caretIndex - 1]))
            {
                evaluatedText = " " + evaluatedText;
            }

            if ((caretIndex < oldText.Length) && !Char.IsWhiteSpace(oldText[caretIndex]))
            {
                evaluatedText += " ";
            }

            textBox.SelectedText = evaluatedText;
            textBox.Focus();

            // Example: in "ab|cd" with the caret at 2, "X" becomes " X " and the caret ends at 5.
            textBox.CaretIndex = caretIndex + evaluatedText.Length;
        }

        public static string Evaluate(this string textModuleText, Student student, out bool canceled, bool allowUserInteraction = true)
        {
            var viewModel = new FillPlaceholdersViewModel(textModuleText, student);
            canceled = false;
            // Manual placeholders are only evaluated when user interaction is allowed. Otherwise
            // EvaluateManualPlaceholders is never called.
            if (viewModel.HasManualPlaceholders && allowUserInteraction)
            {
                // Code, database field, gender text and static text tokens need no input, so a
                // text made only of those skips the dialog.
                if (!viewModel.PlaceholderTokens.All(t => t.Type == PlaceholderTokenType.Code || t.Type == PlaceholderTokenType.DatabaseField || t.Type == PlaceholderTokenType.GenderText || t.Type == PlaceholderTokenType.StaticText))
                {
                    // At least one placeholder needs input from the user, so it's worth showing a UI.
                    var view = new FillPlaceholdersView();
                    canceled = Dialog.Show(viewModel, view, "Einfügen", "Nicht einfügen") != DialogResult.Positive;
                }

                // Runs even after a canceled dialog. The canceled flag tells callers to discard
                // the result.
                viewModel.EvaluateManualPlaceholders();
            }

            return viewModel.TextModuleText;
        }

        /// <summary>
        /// These overloads drop the canceled flag, so a canceled dialog still returns the evaluated
        /// text.
        /// </summary>
        public static string Evaluate(this string textModuleText, Student student, bool allowUserInteraction = true) => Evaluate(textModuleText, student, out bool canceled, allowUserInteraction);

        public static string Evaluate(this TextModule textModule, Student student, bool allowUserInteraction = true) => Evaluate(textModule.Text, student, out bool canceled, allowUserInteraction);
    }
}
