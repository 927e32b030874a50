/*
 * Keeps the grid column that holds the text-module panel in step with the panel state in the view
 * model, and puts evaluated text modules into the record's text editor. On Loaded the handler
 * casts DataContext to RecordViewModel, subscribes to the panel's minimize, maximize and
 * insert-request events, and sizes the column. Unloaded removes those same handlers, reading
 * DataContext again at that moment. Width goes both ways: SizeChanged stores the panel's actual
 * width in the view model, and minimize and maximize copy that stored width back into the column.
 */
using System.Windows;
using System.Windows.Controls;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
  /// <summary>
  /// Interaktionslogik für RecordView.xaml
  /// </summary>
  public partial class RecordView
  {
    public RecordView()
    {
      InitializeComponent();

      Loaded += (s, a) =>
                {
                  var viewModel = (RecordViewModel) DataContext;
                  viewModel.TextModulePanel.AfterMinimize += TextModulePanelOnAfterMinimize;
                  viewModel.TextModulePanel.AfterMaximize += TextModulePanelOnAfterMaximize;
                  viewModel.TextModulePanel.RequestInsertTextModule += TextModulePanelOnRequestInsertTextModule;

                  // While minimized the column may shrink to zero; otherwise it cannot go below
                  // 240.
                  TextModuleSelectionColumnDefinition.MinWidth = viewModel.TextModulePanel.IsMinimized ? 0 : 240;
                  TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);

                  // Hooked only after the column is sized, so the first resize stores the width
                  // just applied.
                  TextModulePanel.SizeChanged += FrameworkElement_OnSizeChanged;
                };

      Unloaded += (s, a) =>
                  {
                    var viewModel = (RecordViewModel) DataContext;
                    viewModel.TextModulePanel.AfterMinimize -= TextModulePanelOnAfterMinimize;
                    viewModel.TextModulePanel.AfterMaximize -= TextModulePanelOnAfterMaximize;
                    viewModel.TextModulePanel.RequestInsertTextModule -= TextModulePanelOnRequestInsertTextModule;

                    TextModulePanel.SizeChanged -= FrameworkElement_OnSizeChanged;
                  };
    }

    private void TextModulePanelOnRequestInsertTextModule(object sender, TextModuleEventArgs args)
    {
      var viewModel = (RecordViewModel) DataContext;
      Student student = viewModel.CurrentStudent;
      if (student == null)
        return;

      TextModule textModule = args.TextModule;
      if (textModule == null)
        return;

      // Platzhalter müssen hier ausgewertet werden, weil sie ggf. Feststellungen des TextEditors ändern würden.
      bool isEmpty;
      // The leading space keeps the inserted text apart from the text before it. The true argument
      // and the isEmpty result come from Evaluate.
      string textToInsert = " " + textModule.Text.Evaluate(student, out isEmpty, true);
      // If the evaluation reports an empty result, nothing is inserted and the recently-used list
      // is left unchanged.
      if (isEmpty)
        return;
      viewModel.TextEditor.InsertText(textToInsert, false);

      // Markierte Textbausteine und Favoriten werden nicht in die zuletzt verwendeten aufgenommen.
      if (!textModule.IsYellow && !textModule.IsGreen && !textModule.IsBlue && !textModule.IsViolet && !textModule.IsRed &&
        textModule.IsFavorite == false)
        Data.RecentlyUsed.AddTextModule(textModule);
    }

    private void TextModulePanelOnAfterMinimize(object sender, System.EventArgs args)
    {
      var viewModel = (RecordViewModel) DataContext;
      // Erst die Splitter-Spalte deaktivieren, dann die Breite der Spalt ändern, weil die Änderung am Splitter sonst die Spaltenbreite überschreibt.
      TextModuleSplitter.IsEnabled = false;
      TextModuleSelectionColumnDefinition.MinWidth = 0;
      TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);
    }

    private void TextModulePanelOnAfterMaximize(object sender, System.EventArgs args)
    {
      var viewModel = (RecordViewModel) DataContext;
      // Erst die Splitter-Spalte aktivieren, dann die Breite der Spalte ändern, weil die Änderung am Splitter sonst die Spaltenbreite überschreibt.
      TextModuleSplitter.IsEnabled = true;
      TextModuleSelectionColumnDefinition.MinWidth = 240;
      TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);
    }

    private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      var element = (FrameworkElement) sender;
      var viewModel = (RecordViewModel) DataContext;
      // Stores the width that the minimize and maximize handlers later give to the column, so it
      // is kept across those switches.
      viewModel.TextModulePanel.Width = element.ActualWidth;
    }
  }
}
