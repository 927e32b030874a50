using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
    /// <summary>
    /// Interaction logic for DynamicTransferView.xaml
    /// </summary>
    public partial class DynamicTransferView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public DynamicTransferView()
        {
            InitializeComponent();
        }
    }
}
