/*
 * Code-behind that only loads this user control's XAML layout.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class PrintingOptionsView : UserControl
    {
        public PrintingOptionsView()
        {
            InitializeComponent();
        }
    }
}
