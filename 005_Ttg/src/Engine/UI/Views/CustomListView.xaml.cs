using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views {

  /// <summary>
  /// Interaction logic for CustomListView.xaml
  /// </summary>
  public partial class CustomListView : UserControl {

    /// <summary>
    /// All behaviour lives in the XAML; this only loads it.
    /// </summary>
    public CustomListView() {
      this.InitializeComponent();
    }

  }

}
