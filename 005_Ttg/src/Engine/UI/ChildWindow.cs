/*
 * Shows a view and its view model as a dialog inside the main window's child-window container,
 * where child order is stacking order and the last child is frontmost. The constructor sizes and
 * places the dialog from values saved in AppConfig under the view model's type name, and Hide
 * saves them again. A modal Show disables the other dialogs until Hide re-enables them. Each
 * view's Tag holds "True" only while that dialog is frontmost.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI.Views;
using Jalbebex.Ttg.Engine.UI.ViewModels;

namespace Jalbebex.Ttg.Engine.UI
{
  public sealed class ChildWindow
  {
    #region Fields

    private readonly ViewModelBase viewModel;
    private readonly UserControl view;
    private readonly ChildWindowView childWindowView;

    /// <summary>
    /// Set on each Show that adds the view; Hide reads it to decide whether the other child windows
    /// must be re-enabled.
    /// </summary>
    private bool isModal;

    #endregion

    #region Constructors

    public ChildWindow(ViewModelBase viewModel, UserControl view, string proceedButtonText, string abortButtonText = null, Action<bool?> windowClosed = null)
    {
      this.view = view;
      this.viewModel = viewModel;

      var cwViewModel = new ChildWindowViewModel(this.viewModel, this.view, proceedButtonText, abortButtonText);
      // Closing hides the window first, saving its geometry, then passes the dialog result to the
      // optional callback.
      cwViewModel.RequestClose += (s, e) =>
      {
        Hide();
        if (windowClosed != null) windowClosed(e.Result);
      };
      // Tag "False" marks the window as not frontmost until Show sets it to "True".
      this.childWindowView = new ChildWindowView
      {
        DataContext = cwViewModel,
        Tag = bool.FalseString,
        Visibility = System.Windows.Visibility.Hidden,
      };

      var mainWindowWidth = ((Grid)System.Windows.Application.Current.MainWindow.Content).ActualWidth;
      var mainWindowHeight = ((Grid)System.Windows.Application.Current.MainWindow.Content).ActualHeight;
      // Defaults leave a 240-pixel margin: a 1400x900 main grid gives a max width of 1000, a width
      // of 760 and a height of 660, and saved sizes larger than the main grid are clamped to it.
      var maxWindowWidth = Math.Min(mainWindowWidth, 1000);
      var width = (double?)(AppConfig.GetValue(viewModel.GetType().Name + ".Width") ?? (maxWindowWidth - 240));
      var height = (double?)(AppConfig.GetValue(viewModel.GetType().Name + ".Height") ?? (mainWindowHeight - 240));
      if (width > mainWindowWidth) width = mainWindowWidth;
      if (height > mainWindowHeight) height = mainWindowHeight;

      ((Grid)this.childWindowView.Content).Width = width.Value;
      ((Grid)this.childWindowView.Content).Height = height.Value;
      ((Grid)this.childWindowView.Content).MaxWidth = maxWindowWidth;
      ((Grid)this.childWindowView.Content).MaxHeight = mainWindowHeight;

      // Without a saved position the window is centred: with the sizes above, dx = (1400-760)/2 =
      // 320 and dy = (900-660)/2 = 120.
      var dx = (double?)AppConfig.GetValue(viewModel.GetType().Name + ".X") ?? (mainWindowWidth - width.Value) / 2.0;
      var dy = (double?)AppConfig.GetValue(viewModel.GetType().Name + ".Y") ?? (mainWindowHeight - height.Value) / 2.0;
      ((Grid)this.childWindowView.Content).RenderTransform = new MatrixTransform(1.0, 0.0, 0.0, 1.0, dx, dy);

      // Focusing a window that isn't marked frontmost brings it to the front.
      this.childWindowView.GotFocus += (s, e) =>
      {
        if ((string)this.childWindowView.Tag == bool.FalseString) MoveToTop();
      };
    }

    #endregion

    #region Properties

    public ViewModelBase ViewModel
    {
      get { return this.viewModel; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Appending the view again makes it the last, frontmost child, and every other window's flag
    /// is cleared; does nothing when the view isn't in the container.
    /// </summary>
    public static void MoveToTop(ChildWindowView childWindowView)
    {
      if (MainWindow.ChildWindowContainer.Children.Contains(childWindowView))
      {
        var index = MainWindow.ChildWindowContainer.Children.IndexOf(childWindowView);
        MainWindow.ChildWindowContainer.Children.RemoveAt(index);
        foreach (var obj in MainWindow.ChildWindowContainer.Children)
        {
          ((ChildWindowView)obj).Tag = bool.FalseString;
        }
        MainWindow.ChildWindowContainer.Children.Add(childWindowView);
        childWindowView.Tag = bool.TrueString;
      }
    }

    public void Show()
    {
      Show(false);
    }

    public bool ShowModal()
    {
      // Refuses, returning false, when any child window in the container already shows content of
      // the same view model type, including this one.
      if (MainWindow.ChildWindowContainer.Children.OfType<ChildWindowView>().Select(view => view.DataContext).OfType<ChildWindowViewModel>().Any(viewModel => viewModel.ContentViewModel.GetType() == this.ViewModel.GetType()))
      {
        return false;
      }

      Show(true);
      return true;
    }

    public void Hide()
    {
      var children = MainWindow.ChildWindowContainer;
      if (children.Children.Contains(this.childWindowView))
      {
        children.Children.Remove(this.childWindowView);

        // Position and size are saved under the view model's type name, so the next ChildWindow
        // for that type reopens at the same place.
        AppConfig.SetValue(this.viewModel.GetType().Name + ".X", ((Grid)this.childWindowView.Content).RenderTransform.Value.OffsetX);
        AppConfig.SetValue(this.viewModel.GetType().Name + ".Y", ((Grid)this.childWindowView.Content).RenderTransform.Value.OffsetY);
        AppConfig.SetValue(this.viewModel.GetType().Name + ".Width", ((Grid)this.childWindowView.Content).ActualWidth);
        AppConfig.SetValue(this.viewModel.GetType().Name + ".Height", ((Grid)this.childWindowView.Content).ActualHeight);

        if (this.isModal)
        {
          foreach (var obj in children.Children)
          {
            ((ChildWindowView)obj).IsEnabled = true;
          }
        }
        FocusManager.SetIsFocusScope(this.childWindowView, false);

        // With no windows left the container collapses and the main window regains resizing;
        // otherwise a closed frontmost window hands its flag to the new last child.
        if (children.Children.Count == 0) // no child windows
        {
          MainWindow.ChildWindowContainer.Visibility = System.Windows.Visibility.Collapsed;
          MainWindow.Instance.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
        }
        else if ((string)this.childWindowView.Tag == bool.TrueString)
        {
          var lastChildWindowView = (ChildWindowView)children.Children[MainWindow.ChildWindowContainer.Children.Count - 1]; 
          lastChildWindowView.Tag = bool.TrueString;
        }
      }
    }

    public void MoveToTop()
    {
      MoveToTop(this.childWindowView);
    }

    private void Show(bool showModal)
    {
      // A view that is already in the container is left as it is; only the WaitDialog cleanup
      // below still runs.
      if (!MainWindow.ChildWindowContainer.Children.Contains(childWindowView))
      {
        this.isModal = showModal;
        if (MainWindow.ChildWindowContainer.Visibility == System.Windows.Visibility.Collapsed)
        {
          MainWindow.ChildWindowContainer.Visibility = System.Windows.Visibility.Visible;
          MainWindow.Instance.ResizeMode = System.Windows.ResizeMode.NoResize;
        }
        if (this.isModal)
        {
          foreach (var obj in MainWindow.ChildWindowContainer.Children)
          {
            ((ChildWindowView)obj).IsEnabled = false;
          }
        }

        MainWindow.ChildWindowContainer.Children.Add(this.childWindowView);
        this.childWindowView.Visibility = System.Windows.Visibility.Visible;
        this.childWindowView.Tag = bool.TrueString;

        KeyboardNavigation.SetTabNavigation(this.childWindowView, KeyboardNavigationMode.Cycle);
        Keyboard.ClearFocus();
        this.childWindowView.Focus();
        Keyboard.Focus(this.childWindowView);

        // With no saved width the constructor's default size is dropped: NaN lets the grid size to
        // its content, UpdateLayout measures it now, and it is centred on those actual dimensions.
        if (AppConfig.GetValue(this.viewModel.GetType().Name + ".Width") == null)
        {
          ((Grid)this.childWindowView.Content).Width = double.NaN;
          ((Grid)this.childWindowView.Content).Height = double.NaN;
          var mainWindowWidth = ((Grid)System.Windows.Application.Current.MainWindow.Content).ActualWidth;
          var mainWindowHeight = ((Grid)System.Windows.Application.Current.MainWindow.Content).ActualHeight;

          this.childWindowView.UpdateLayout();
          var dx = (mainWindowWidth - ((Grid)this.childWindowView.Content).ActualWidth) / 2.0;
          var dy = (mainWindowHeight - ((Grid)this.childWindowView.Content).ActualHeight) / 2.0;
          ((Grid)this.childWindowView.Content).RenderTransform = new MatrixTransform(1.0, 0.0, 0.0, 1.0, dx, dy);
        }
      }

      // Any WaitDialog parked in the view's Tag is disposed once the window is shown, and the Tag
      // is cleared so it is not disposed twice.
      if (view.Tag is WaitDialog)
      {
        (view.Tag as WaitDialog).Dispose();
        view.Tag = null;
      }
    }

    #endregion
  }
}
