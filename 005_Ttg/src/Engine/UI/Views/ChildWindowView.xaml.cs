/*
 * Code-behind for a child window drawn inside the main window, with close and maximize buttons
 * made from Borders. A button acts only when the mouse is released while still over it. Closing
 * runs the view model's abort command, or its proceed command when there is no abort command.
 * Maximizing swaps MainGrid between its saved size and transform and the size of the main window's
 * content, and MaximizeTextBlock's text records which state is showing. Return and Escape are
 * mapped to the positive and negative buttons.
 */
using Jalbebex.Ttg.Engine.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Jalbebex.Ttg.Engine.UI.Views {

  /// <summary>
  /// Interaction logic for ChildWindowView.xaml
  /// </summary>
  public partial class ChildWindowView : UserControl {

    /// <summary>
    /// Saved on maximize and put back on restore, so these three fields only hold meaningful values
    /// after the first maximize.
    /// </summary>
    private Transform originalRenderTransform;
    double originalWidth;
    double originalHeight;

    public ChildWindowView() {
      this.InitializeComponent();
      // Focus is taken on load so that PreviewKeyDown gets Return and Escape without the user
      // clicking first.
      this.Loaded += (s, a) => {
        Focus();
      };
    }

    void ClosePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      Border border = (Border)sender;
      border.Opacity = 0.5;
      // Capturing the mouse makes the button-up event reach this border even if the pointer moves
      // off it while held down.
      Mouse.Capture(border);
      e.Handled = true;
    }

    void CloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      Border border = (Border)sender;
      border.Opacity = 1;
      Mouse.Capture(null);
      // A release outside the border cancels the click and only restores the opacity.
      if (border.IsMouseOver) {
        // Close the child window...
        ChildWindowViewModel viewModel = (ChildWindowViewModel)this.DataContext;
        if (viewModel.AbortCommand != null) {
          if (viewModel.AbortCommand.CanExecute(null)) {
            viewModel.AbortCommand.Execute(null);
          }
        }
        else {
          // Without an abort command, fall back to proceeding when allowed...
          if (viewModel.ProceedCommand.CanExecute(null)) {
            viewModel.ProceedCommand.Execute(null);
          }
        }
      }
    }

    void MaximizeMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
      Border border = (Border)sender;
      border.Opacity = 1;
      Mouse.Capture(null);
      if (border.IsMouseOver) {
        // Text "1" means restored and "2" means maximized.
        if (this.MaximizeTextBlock.Text == "1") {
          this.originalRenderTransform = this.MainGrid.RenderTransform;

          // The identity matrix removes any offset or scaling, so the grid lines up with the
          // window content while it fills it.
          this.MainGrid.RenderTransform = new MatrixTransform(1, 0, 0, 1, 0, 0);

          // The main window's Content must be a Grid, or this cast throws.
          double width = ((Grid)Application.Current.MainWindow.Content).ActualWidth;
          double height = ((Grid)Application.Current.MainWindow.Content).ActualHeight;

          // ActualWidth and ActualHeight are saved, so restoring sets fixed sizes even if the grid
          // was sized automatically before.
          this.originalWidth = MainGrid.ActualWidth;
          this.originalHeight = MainGrid.ActualHeight;

          this.MainGrid.Width = width;
          this.MainGrid.Height = height;

          this.MaximizeTextBlock.Text = "2";
        }
        else {
          this.MainGrid.RenderTransform = this.originalRenderTransform;

          this.MainGrid.Width = this.originalWidth;
          this.MainGrid.Height = this.originalHeight;

          this.MaximizeTextBlock.Text = "1";
        }
      }
    }

    void ChildWindowViewPreviewKeyDown(object sender, KeyEventArgs args) {
      if (args.Key == Key.Return && PositiveButton.IsEnabled) {
        // A multi-line TextBox that accepts Return keeps the key for a new line; any other source
        // gives null or false and clicks the positive button.
        var isAcceptsReturnTextBox = (args.OriginalSource as TextBox)?.AcceptsReturn;
        if (isAcceptsReturnTextBox != true) {
          Automation.ClickButton(PositiveButton);
          args.Handled = true;
          return;
        }
      }

      // Escape tries the negative button, then the positive one. A visible but disabled negative
      // button stops the search, and the key is marked handled either way.
      if (args.Key == Key.Escape) {
        if (NegativeButton.Visibility == Visibility.Visible) {
          if (NegativeButton.IsEnabled) {
            Automation.ClickButton(NegativeButton);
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
