/*
 * Code-behind that only loads the XAML layout of the ProtectionView.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views
{
    public partial class ProtectionView : UserControl
    {
        public ProtectionView()
        {
            InitializeComponent();
        }
    }
}
