/*
 * Code-behind that only builds the checked report view's XAML content and adds no behavior of its
 * own.
 */
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for CheckedReportView.xaml
    /// </summary>
    public partial class CheckedReportView : UserControl
    {
        public CheckedReportView()
        {
            InitializeComponent();
        }
    }
}
