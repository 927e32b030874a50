/*
 * When a check box inside the tree is checked or unchecked, the handler finds its enclosing
 * TreeView. It resets that tree's ItemsSource to the same collection, which forces every item and
 * its bindings to be regenerated.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.Engine.Xaml;

namespace Jalbebex.Ttg.Dialogs.Views
{
    public partial class SyncView : UserControl
    {
        public SyncView()
        {
            InitializeComponent();
        }

        private void CheckBoxChecked(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            if (sender != null)
                RefreshBindings(checkBox.FindAncestor<TreeView>());
        }

        private void CheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            if (sender != null)
                RefreshBindings(checkBox.FindAncestor<TreeView>());
        }

        private static void RefreshBindings(ItemsControl treeView)
        {
            IEnumerable treeSource = treeView.ItemsSource;
            // Clearing to null first is needed because assigning the same reference again would
            // not regenerate the items.
            treeView.ItemsSource = (IEnumerable)null;
            treeView.ItemsSource = treeSource;            
        }
    }
}
