/*
 * Code-behind that only loads the XAML layout of the SpellCheckView.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views
{
    public partial class SpellCheckView : UserControl
    {
        public SpellCheckView()
        {
            InitializeComponent();
        }
    }
}
