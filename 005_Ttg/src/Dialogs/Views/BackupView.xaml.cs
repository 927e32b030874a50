/*
 * Code-behind for a WPF user control defined entirely by its XAML.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class BackupView : UserControl
    {
        public BackupView()
        {
            InitializeComponent();
        }
    }
}
