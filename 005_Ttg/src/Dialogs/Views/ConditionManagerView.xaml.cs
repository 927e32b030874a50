/*
 * Code-behind for a user control that loads its XAML content and declares a handler for a right
 * mouse button release on a list box.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class ConditionManagerView: UserControl
  {
    public ConditionManagerView()
    {
      InitializeComponent();
    }

    private void ListBoxMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
    }
  }
}
