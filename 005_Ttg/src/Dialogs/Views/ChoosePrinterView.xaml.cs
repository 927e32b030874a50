/*
 * Code-behind that only loads its XAML markup when it is constructed.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class ChoosePrinterView : UserControl
    {
        public ChoosePrinterView()
        {
            InitializeComponent();
        }
    }
}
