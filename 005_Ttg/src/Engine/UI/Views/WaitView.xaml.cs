/*
 * Code-behind that only loads the XAML layout of the WaitView.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views
{
    public partial class WaitView : UserControl
    {
        public WaitView()
        {
            InitializeComponent();
        }
    }
}
