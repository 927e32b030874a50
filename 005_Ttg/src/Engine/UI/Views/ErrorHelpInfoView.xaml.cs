using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views {

  /// <summary>
  /// Interaction logic for ErrorHelpInfoView.xaml
  /// </summary>
  public partial class ErrorHelpInfoView : UserControl {

    /// <summary>
    /// Only loads the XAML; there is no code-behind logic.
    /// </summary>
    public ErrorHelpInfoView() {
      this.InitializeComponent();
    }

  }

}
