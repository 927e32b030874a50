/*
 * Keeps bold, italic and underline check boxes in step with the System.Drawing.FontStyle values of
 * a CheckedReportStyleViewModel. When DataContext changes, each check box is set from whether its
 * flag is present in the matching style. While that runs, manualChange is raised so the Checked
 * and Unchecked handlers ignore the changes made in code. After that, user clicks reach the
 * handlers, which add or remove one flag in the FontStyle held in the sender's Tag. The view also
 * exposes the system font families sorted by name.
 */
using System.Linq;
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;
using System.Windows.Media;
using System.Windows;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for CheckedReportStyleView.xaml
    /// </summary>
    public partial class CheckedReportStyleView : UserControl
    {
        public FontFamily[] SortedFontFamilies { get; set; }
        /// <summary>
        /// True only while the DataContextChanged handler copies styles into check boxes. Setting
        /// IsChecked in code raises Checked or Unchecked, and this flag makes those handlers return
        /// without touching Tag.
        /// </summary>
        private bool manualChange = false;

        public CheckedReportStyleView()
        {
            // Filled before InitializeComponent, so the array already exists when the XAML content
            // is built; the auto-property raises no change notification.
            SortedFontFamilies = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToArray();
            InitializeComponent();
            // Runs on every DataContext change; the cast throws if the new DataContext is another
            // type.
            DataContextChanged += delegate
            {
                var viewModel = (CheckedReportStyleViewModel)DataContext;
                manualChange = true;
                // A check box is checked only when its flag is set. For example, a style of Bold |
                // Underline (1 | 4 = 5) gives 5 & 1 = 1, so bold is checked, and 5 & 2 = 0, so
                // italic is unchecked.
                TitleBoldCheckBox.IsChecked = (viewModel.TitleFontStyle & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold;
                TitleItalicCheckBox.IsChecked = (viewModel.TitleFontStyle & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic;
                TitleUnderlineCheckBox.IsChecked = (viewModel.TitleFontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline;

                SubtitleBoldCheckBox.IsChecked = (viewModel.SubtitleFontStyle & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold;
                SubtitleItalicCheckBox.IsChecked = (viewModel.SubtitleFontStyle & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic;
                SubtitleUnderlineCheckBox.IsChecked = (viewModel.SubtitleFontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline;

                SentenceBoldCheckBox.IsChecked = (viewModel.SentenceFontStyle & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold;
                SentenceItalicCheckBox.IsChecked = (viewModel.SentenceFontStyle & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic;
                SentenceUnderlineCheckBox.IsChecked = (viewModel.SentenceFontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline;

                CheckMarkBoldCheckBox.IsChecked = (viewModel.CheckMarkFontStyle & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold;
                CheckMarkItalicCheckBox.IsChecked = (viewModel.CheckMarkFontStyle & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic;
                CheckMarkUnderlineCheckBox.IsChecked = (viewModel.CheckMarkFontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline;

                TextBoldCheckBox.IsChecked = (viewModel.TextFontStyle & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold;
                TextItalicCheckBox.IsChecked = (viewModel.TextFontStyle & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic;
                TextUnderlineCheckBox.IsChecked = (viewModel.TextFontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline;

                SubjectTitleBoldCheckBox.IsChecked = (viewModel.SubjectTitleFontStyle & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold;
                SubjectTitleItalicCheckBox.IsChecked = (viewModel.SubjectTitleFontStyle & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic;
                SubjectTitleUnderlineCheckBox.IsChecked = (viewModel.SubjectTitleFontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline;

                SubjectTextBoldCheckBox.IsChecked = (viewModel.SubjectTextFontStyle & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold;
                SubjectTextItalicCheckBox.IsChecked = (viewModel.SubjectTextFontStyle & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic;
                SubjectTextUnderlineCheckBox.IsChecked = (viewModel.SubjectTextFontStyle & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline;
                // Cleared only after all the check boxes are set, so later user clicks update Tag
                // again.
                manualChange = false;
            };
        }

        /// <summary>
        /// ORs Bold (1) into the FontStyle stored in Tag, so a Tag of Italic (2) becomes 3. The
        /// unboxing cast throws if Tag is not a FontStyle.
        /// </summary>
        private void BoldEntryCheckBoxChecked(object sender, RoutedEventArgs args)
        {
            if (manualChange) return;
            // Senders that are not a CheckBox are ignored.
            var checkBox = sender as CheckBox;
            if (checkBox != null)
                checkBox.Tag = (System.Drawing.FontStyle)checkBox.Tag | System.Drawing.FontStyle.Bold;
        }

        /// <summary>
        /// Removes Bold with XOR, which clears a bit that is set: Bold | Italic (3) ^ Bold (1)
        /// gives Italic (2).
        /// </summary>
        private void BoldEntryCheckBoxUnchecked(object sender, RoutedEventArgs args)
        {
            if (manualChange) return;
            var checkBox = sender as CheckBox;
            if (checkBox != null)
                checkBox.Tag = (System.Drawing.FontStyle)checkBox.Tag ^ System.Drawing.FontStyle.Bold;
        }

        /// <summary>
        /// Same OR pattern as the bold handler, using Italic (2).
        /// </summary>
        private void ItalicEntryCheckBoxChecked(object sender, RoutedEventArgs args)
        {
            if (manualChange) return;
            var checkBox = sender as CheckBox;
            if (checkBox != null)
                checkBox.Tag = (System.Drawing.FontStyle)checkBox.Tag | System.Drawing.FontStyle.Italic;
        }

        /// <summary>
        /// Same XOR pattern as the bold handler, clearing Italic.
        /// </summary>
        private void ItalicEntryCheckBoxUnchecked(object sender, RoutedEventArgs args)
        {
            if (manualChange) return;
            var checkBox = sender as CheckBox;
            if (checkBox != null)
                checkBox.Tag = (System.Drawing.FontStyle)checkBox.Tag ^ System.Drawing.FontStyle.Italic;
        }

        /// <summary>
        /// Same OR pattern, using Underline (4).
        /// </summary>
        private void UnderlineEntryCheckBoxChecked(object sender, RoutedEventArgs args)
        {
            if (manualChange) return;
            var checkBox = sender as CheckBox;
            if (checkBox != null)
                checkBox.Tag = (System.Drawing.FontStyle)checkBox.Tag | System.Drawing.FontStyle.Underline;
        }

        /// <summary>
        /// Same XOR pattern, clearing Underline.
        /// </summary>
        private void UnderlineEntryCheckBoxUnchecked(object sender, RoutedEventArgs args)
        {
            if (manualChange) return;
            var checkBox = sender as CheckBox;
            if (checkBox != null)
                checkBox.Tag = (System.Drawing.FontStyle)checkBox.Tag ^ System.Drawing.FontStyle.Underline;
        }
    }
}
