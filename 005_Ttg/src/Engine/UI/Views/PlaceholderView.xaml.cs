/*
 * Code-behind that only loads the XAML layout of the PlaceholderView.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views
{
    public partial class PlaceholderView : UserControl
    {
        public PlaceholderView()
        {
            InitializeComponent();
        }
    }
}
