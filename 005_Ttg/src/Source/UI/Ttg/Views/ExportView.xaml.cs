using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
   public partial class ExportView : UserControl
    {
        public ExportView()
        {
	       InitializeComponent();
	       Loaded += (s, a) =>
	       {
	           ParentGrid.Children.Remove(ExtraContentGrid);
		       ((ExportViewModel)DataContext).SelectionViewModel.ExtraContent = ExtraContentGrid;
		       ExtraContentGrid.Visibility = Visibility.Visible;
	       };
        }
    }
}
