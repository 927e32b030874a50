/*
 * A window that will not close until the view model's read-receipt box is checked, and shows a
 * hint instead. It also opens a hyperlink's address through the shell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.Dialogs.Views
{
  public partial class UpdateWarningView : Window
  {
    public UpdateWarningView()
    {
      InitializeComponent();

      Closing += (s, a) =>
      {
        var dataContext = DataContext as UpdateWarningViewModel;

        if( dataContext == null || dataContext.IsReadReceiptChecked )
          return;

        // Cancelling keeps the window open; without an UpdateWarningViewModel the window closes
        // normally.
        a.Cancel = true;
        dataContext.IsReadReceiptHintVisible = true;
      };
    }

    private void DotNet461HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs args)
    {
      try
      {
        Process.Start(new ProcessStartInfo(args.Uri.AbsoluteUri));
        args.Handled = true;
      }
      catch (Win32Exception exception)
      {
        // If the launch fails, the exception is logged and Handled stays false.
        Event.LogException(exception, true);
      }
    }
  }
}
