/*
 * Code-behind for a view with three tree views, each paired with checkbox handlers that rebuild
 * that tree view's items when checked or unchecked.
 */
namespace Jalbebex.Ttg.Views
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;

  public partial class SelectionView : UserControl
  {
    public SelectionView()
    {
      this.InitializeComponent();
    }

    private void CheckBoxChecked1(object sender, RoutedEventArgs e)
    {
      RefreshBindings(this.TreeView1);
    }

    private void CheckBoxUnchecked1(object sender, RoutedEventArgs e)
    {
      RefreshBindings(this.TreeView1);
    }

    private void CheckBoxChecked2(object sender, RoutedEventArgs e)
    {
      RefreshBindings(this.TreeView2);
    }

    private void CheckBoxUnchecked2(object sender, RoutedEventArgs e)
    {
      RefreshBindings(this.TreeView2);
    }

    private void CheckBoxChecked3(object sender, RoutedEventArgs e)
    {
      RefreshBindings(this.TreeView3);
    }

    private void CheckBoxUnchecked3(object sender, RoutedEventArgs e)
    {
      RefreshBindings(this.TreeView3);
    }

    /// <summary>
    /// Clearing and restoring ItemsSource makes the tree view regenerate every item, so the
    /// bindings are re-evaluated. An InvalidOperationException raised during this is swallowed, and
    /// the tree view keeps whatever state it reached.
    /// </summary>
    private void RefreshBindings(TreeView treeView)
    {
      try
      {
        IEnumerable items = treeView.ItemsSource;
        treeView.ItemsSource = null;
        treeView.ItemsSource = items;
      }
      catch (InvalidOperationException)
      {
        // WORKAROUND: 'Collection was modified; enumeration operation may not execute.'
      }
    }
  }
}
