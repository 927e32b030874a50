/*
 * Code-behind that only loads the XAML layout of the UpdateInfoView.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views
{
    public partial class UpdateInfoView : UserControl
    {
        public UpdateInfoView()
        {
            InitializeComponent();
        }
    }
}
