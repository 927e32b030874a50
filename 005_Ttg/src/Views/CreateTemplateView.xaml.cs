/*
 * Code-behind for the create template view that does nothing beyond loading the content defined in
 * its XAML.
 */
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for CreateTemplateView.xaml
    /// </summary>
    public partial class CreateTemplateView : UserControl
    {
        public CreateTemplateView()
        {
            InitializeComponent();
        }
    }
}
