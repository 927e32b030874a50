/*
 * Code-behind for a user control that only loads its markup content.
 */
using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class NoonSelectFileView : UserControl
  {
    public NoonSelectFileView()
    {
      InitializeComponent();
    }
  }
}
