using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for DeleteView.xaml
    /// </summary>
    public partial class DeleteView : UserControl
    {
        /// <summary>
        /// Loads the XAML markup; no further setup happens here.
        /// </summary>
        public DeleteView()
        {
            InitializeComponent();
        }
    }
}
