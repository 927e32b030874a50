/*
 * Code-behind that only loads the XAML-defined layout of this user control.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class ChangeFontView : UserControl
    {
        public ChangeFontView()
        {
            InitializeComponent();
        }
    }
}
