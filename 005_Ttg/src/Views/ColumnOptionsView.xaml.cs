/*
 * Builds the column options view and sorts its two list boxes in ascending order.
 */
using System.Windows.Controls;
using Jalbebex.Ttg.ViewModels;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using System.ComponentModel;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Interaction logic for ColumnOptionsView.xaml
    /// </summary>
    public partial class ColumnOptionsView : UserControl
    {
        public ColumnOptionsView()
        {
            InitializeComponent();
            // A null property name sorts views by each item's own value, so the items must be
            // comparable.
            ViewsListBox.Items.SortDescriptions.Add(new SortDescription(null, ListSortDirection.Ascending));
            // Columns are ordered by their VisibleIndex property.
            ColumnsListBox.Items.SortDescriptions.Add(new SortDescription("VisibleIndex", ListSortDirection.Ascending));
        }
    }
}
