/*
 * Shows a help topic when a hyperlink is clicked, using the hyperlink's Tag as the topic key.
 * Links without a string Tag do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Jalbebex.Ttg.Engine.Help;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class TransferView : UserControl
    {
        public TransferView()
        {
            InitializeComponent();
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink && ((Hyperlink)sender).Tag is string)
                Help.Show((string)((Hyperlink)sender).Tag);
        }
    }
}
