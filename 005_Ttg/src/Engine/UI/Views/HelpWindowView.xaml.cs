/*
 * Help window docked to the right edge of the work area at full height, sending hyperlink
 * navigation to the data context's command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Jalbebex.Ttg.Engine.UI.Views {

  /// <summary>
  /// Interaction logic for HelpWindowView.xaml
  /// </summary>
  public partial class HelpWindowView : Window {

    public HelpWindowView() {
      this.InitializeComponent();

      // Try making it reasonable size for help English (and support re-sizablity)...
      double calculatedWidth = (SystemParameters.WorkArea.Width / 100) * 25;
      const double minumumWidth = 320;
      this.Width = calculatedWidth >= minumumWidth ? calculatedWidth : minumumWidth;
      this.Height = SystemParameters.WorkArea.Height;
      this.Left = SystemParameters.WorkArea.Width - this.Width;
      this.Top = 0;
    }

    void FlowDocumentScrollViewerRequestNavigate(object sender, RequestNavigateEventArgs args) {
      // The lookup is dynamic, so a data context without NavigateCommand throws at runtime. The
      // navigation args are passed as the command parameter.
      dynamic dataContext = this.DataContext;
      if (dataContext != null) {
        ICommand navigateCommand = (ICommand)dataContext.NavigateCommand;
        navigateCommand?.Execute(args);
      }
    }
  }

}
