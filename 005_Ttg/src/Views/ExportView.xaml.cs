/*
 * Once loaded, moves the extra-options grid out of this view, hands it to the selection view model
 * and makes it visible.
 */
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
	           // Die Zusatzoptionen stehen in der Auswahl, gebunden bleiben sie an diesen Arbeitsbereich.
	           ExtraContentGrid.DataContext = DataContext;
	           // A WPF element can have only one parent, so the grid must leave this layout first.
	           ParentGrid.Children.Remove(ExtraContentGrid);
		       ((ExportViewModel)DataContext).SelectionViewModel.ExtraContent = ExtraContentGrid;
		       ExtraContentGrid.Visibility = Visibility.Visible;
	       };
        }
    }
}
