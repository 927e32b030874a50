/*
 * Dialog window that shows a UserControl in MainContentControl. On each activation it moves focus
 * to the control's first focusable element. Pressing the mouse on the border drags the window, and
 * Return and Escape are mapped to the dialog's buttons.
 */
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI.Views {
  /// <summary>
  /// Interaction logic for DialogWindow.xaml
  /// </summary>
  public partial class DialogWindow : Window {

    public DialogWindow() {
      this.InitializeComponent();

      this.RemoveDesignTimeResourceDictionary();

      // Activated fires every time the window regains focus, so focus is reset to the first
      // element each time.
      this.Activated += (sender, e) => {
        UserControl userControl = (UserControl)this.MainContentControl.Content;
        Release.Require(userControl != null, "Dialog view not specified.");

        // Try to put the initial focus as much as possible on a control ready for keyboard input...
        userControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
      };
    }

    void MainBorderMouseDown(object sender, MouseButtonEventArgs e) {
      if (e.LeftButton == MouseButtonState.Pressed) {
        this.DragMove();
      }
    }

    void DialogWindowPreviewKeyDown(object sender, KeyEventArgs args) {
      // Unlike ChildWindowView, Return clicks the positive button even inside a text box that
      // accepts Return.
      if (args.Key == Key.Return && PositiveButton.IsEnabled) {
        Automation.ClickButton(PositiveButton);
        args.Handled = true;
      }

      // Escape tries the negative, neutral and positive buttons in that order. The first visible
      // one decides, and clicks only if it is enabled.
      if (args.Key == Key.Escape) {
        if (NegativeButton.Visibility == Visibility.Visible) {
          if (NegativeButton.IsEnabled) {
            Automation.ClickButton(NegativeButton);
          }
        }
        else if (NeutralButton.Visibility == Visibility.Visible) {
          if (NeutralButton.IsEnabled) {
            Automation.ClickButton(NeutralButton);
          }
        }
        else if (PositiveButton.Visibility == Visibility.Visible && PositiveButton.IsEnabled) {
          Automation.ClickButton(PositiveButton);
        }
        args.Handled = true;
      }
    }
  }

}
