/*
 * Connects requests from a SpreadsheetViewModel to the spreadsheet control. Each DataContext
 * change moves the four handlers from the old view model to the new one, so only the current view
 * model drives the control. Save and load run through Dispatcher.Invoke. Preview and page setup
 * run commands taken from the control's command factory service.
 */
using System;
using System.IO;
using System.Windows;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
  /// <summary>
  /// Interaktionslogik für SpreadsheetView.xaml
  /// </summary>
  public partial class SpreadsheetView
  {
    public SpreadsheetView()
    {
      InitializeComponent();
      DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
      if (args.OldValue is SpreadsheetViewModel vm0)
      {
        vm0.RequestSaveDocument -= OnRequestSaveDocument;
        vm0.RequestLoadDocument -= OnRequestLoadDocument;
        vm0.RequestShowPreview -= OnRequestShowPreview;
        vm0.RequestShowPageSetup -= OnRequestShowPageSetup;
      }

      if (args.NewValue is SpreadsheetViewModel vm1)
      {
        vm1.RequestSaveDocument += OnRequestSaveDocument;
        vm1.RequestLoadDocument += OnRequestLoadDocument;
        vm1.RequestShowPreview += OnRequestShowPreview;
        vm1.RequestShowPageSetup += OnRequestShowPageSetup;
      }
    }

    private void OnRequestSaveDocument(object s, GenericEventArgs<Stream> a)
    {
      // Invoke waits until the save is done, so the caller's stream has been written when the
      // event returns.
      this.Dispatcher.Invoke(() =>
                               MainSpreadsheetControl.Document.SaveDocument(a.Value, DocumentFormat.Xlsx));
    }

    private void OnRequestLoadDocument(object sender, GenericEventArgs<byte[]> args)
    {
      this.Dispatcher.Invoke(() =>
        {
          try
          {
            // The control is cleared and given a new document first, so an empty byte array leaves
            // a blank workbook instead of the previous content.
            MainSpreadsheetControl.DocumentSource = null;
            MainSpreadsheetControl.CreateNewDocument();
            // The EndUpdate in the finally block pairs with this call, so updates resume even when
            // loading throws.
            MainSpreadsheetControl.BeginUpdate();
            if (args.Value.Length > 0)
              MainSpreadsheetControl.Document.LoadDocument(args.Value, DocumentFormat.Xlsx);
            // Set after loading, so both loaded and blank documents use millimeters.
            MainSpreadsheetControl.Document.Unit = DevExpress.Office.DocumentUnit.Millimeter;
          }
          finally
          {
            MainSpreadsheetControl.EndUpdate();
          }
        });
    }

    private void OnRequestShowPreview(object sender, EventArgs args)
    {
      var printPreviewCommand = ((ISpreadsheetCommandFactoryService)MainSpreadsheetControl.GetService(typeof(ISpreadsheetCommandFactoryService))).CreateCommand(SpreadsheetCommandId.FilePrintPreview);
      printPreviewCommand.ForceExecute(printPreviewCommand.CreateDefaultCommandUIState());
    }

    private void OnRequestShowPageSetup(object sender, EventArgs args)
    {
      var pageSetupCommand = ((ISpreadsheetCommandFactoryService)MainSpreadsheetControl.GetService(typeof(ISpreadsheetCommandFactoryService))).CreateCommand(SpreadsheetCommandId.PageSetupHeaderFooter);
      pageSetupCommand.ForceExecute(pageSetupCommand.CreateDefaultCommandUIState());
    }
  }
}
