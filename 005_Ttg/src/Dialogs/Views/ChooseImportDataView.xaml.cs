/*
 * Code-behind whose constructor only loads this view's XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class ChooseImportDataView : UserControl
    {
        public ChooseImportDataView()
        {
            InitializeComponent();
        }
    }
}
