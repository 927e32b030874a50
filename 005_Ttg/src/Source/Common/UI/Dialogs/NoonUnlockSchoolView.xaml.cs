using System.Windows.Controls;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class NoonUnlockSchoolView: UserControl
  {
    public NoonUnlockSchoolView()
    {
      InitializeComponent();
    }
  }
}
