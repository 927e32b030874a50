/*
 * Code-behind that only loads the XAML layout of the ListBoxView.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views
{
    public partial class ListBoxView : UserControl
    {
        public ListBoxView()
        {
            InitializeComponent();
        }
    }
}
