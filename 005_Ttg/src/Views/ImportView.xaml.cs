/*
 * Once loaded, moves the extra-options grid into the selection view model, as the export view
 * does, then binds the import and update mode combo boxes to this view's ImportViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
    public partial class ImportView : UserControl
    {
	    public ImportView()
	    {
		    InitializeComponent();
		    Loaded += (s, a) =>
		    {
			    // Die Zusatzoptionen stehen in der Auswahl, gebunden bleiben sie an diesen Arbeitsbereich.
			    ExtraContentGrid.DataContext = DataContext;
			    ParentGrid.Children.Remove(ExtraContentGrid);
			    ((ImportViewModel)DataContext).SelectionViewModel.ExtraContent = ExtraContentGrid;
			    ExtraContentGrid.Visibility = Visibility.Visible;

			    // An explicit Source ties each selection to this view model, whatever DataContext
			    // the moved grid inherits.
			    var binding = new Binding("ImportMode") {Source = DataContext};
			    ImportModeComboBox.SetBinding(Selector.SelectedItemProperty, binding);

			    var binding2 = new Binding("UpdateMode") {Source = DataContext};
			    UpdateModeComboBox.SetBinding(Selector.SelectedItemProperty, binding2);
		    };
	    }
    }
}
