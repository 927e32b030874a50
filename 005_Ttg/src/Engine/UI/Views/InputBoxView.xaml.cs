/*
 * Input box view that hides its label when the view model has none.
 */
using System.Windows;
using System.Windows.Controls;

namespace Jalbebex.Ttg.Engine.UI.Views {

  /// <summary>
  /// Interaction logic for InputBoxView.xaml
  /// </summary>
  public partial class InputBoxView : UserControl {

    public InputBoxView() {
      this.InitializeComponent();
    }

    void UserControlLoaded(object sender, RoutedEventArgs e) {
      // The lookup is dynamic and runs on load, so DataContext must be set by then and expose
      // Label.
      if (((dynamic)this.DataContext).Label == null) {
        this.LabelTextBlock.Visibility = Visibility.Collapsed;
      }
    }

  }

}
