using System.Windows.Controls;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for FormulationsView.xaml
    /// </summary>
    public partial class FormulationsView : UserControl
    {
        /// <summary>
        /// Builds the visual tree declared in FormulationsView.xaml.
        /// </summary>
        public FormulationsView()
        {
            InitializeComponent();
        }
    }
}
