/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class ActionsView: UserControl
  {
    public ActionsView()
    {
      InitializeComponent();
    }
  }
}
