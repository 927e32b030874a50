/*
 * Code-behind for a report-card editing view. It drives the view's layout and its judgement text
 * boxes from the ReportCardViewModel held in DataContext. Whenever the DataContext changes, the
 * constructor moves the text-module panel subscriptions to the new view model. On Loaded it
 * restores the panel column width, and later size changes are written back to the view model. Text
 * modules reach a judgement text box either through the panel's insert request or by drag and
 * drop. Function keys and the actions popup both go through ExecuteAction, which builds a piece of
 * text and passes it to ReportCardViewModel.InsertText.
 */
namespace Jalbebex.Ttg.Views
{
  using System;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Input;
  using System.Windows.Interactivity;
  using System.Windows.Media;
  using BusinessLogicLayer.Models;
  using Engine.UI;
  using Engine.Xaml;
  using Extensions;
  using Framework;
  using Ttg.Data;
  using ViewModels;

  /// <summary>
  /// Interaction logic for ReportCardView.xaml
  /// </summary>
  public partial class ReportCardView
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ReportCardView" /> class.
    /// </summary>
    public ReportCardView()
    {
      this.InitializeComponent();

      // DataContext is cast without a null check, so a ReportCardViewModel must be set before the
      // view loads. MinWidth 0 or 240 matches the values used by minimize and maximize. IsLoading
      // only becomes false here, and until then UnsetCurrentJudgement leaves the current judgement
      // alone.
      this.Loaded += (s, a) =>
        {
          var viewModel = (ReportCardViewModel)this.DataContext;
          this.TextModuleSelectionColumnDefinition.MinWidth = viewModel.TextModulePanel.IsMinimized ? 0 : 240;
          this.TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);
          // The handler is added on Loaded and removed on Unloaded, so repeated load and unload
          // cycles never stack subscriptions.
          this.TextModulePanel.SizeChanged += this.FrameworkElement_OnSizeChanged;
          viewModel.IsLoading = false;
          viewModel.IsLoaded = true;
        };
      this.Unloaded += (s, a) => { this.TextModulePanel.SizeChanged -= this.FrameworkElement_OnSizeChanged; };

      // The old view model is detached before the new one is attached, so a replaced view model's
      // panel no longer reaches this view. Any non-null DataContext must be a ReportCardViewModel,
      // or the cast throws.
      this.DataContextChanged += (s, a) =>
        {
          if (a.OldValue != null)
          {
            var viewModel = (ReportCardViewModel)a.OldValue;
            viewModel.TextModulePanel.AfterMinimize -= this.TextModulePanelOnAfterMinimize;
            viewModel.TextModulePanel.AfterMaximize -= this.TextModulePanelOnAfterMaximize;
            viewModel.TextModulePanel.RequestInsertTextModule -= this.TextModulePanelOnRequestInsertTextModule;
          }

          if (a.NewValue != null)
          {
            var viewModel = (ReportCardViewModel)a.NewValue;
            viewModel.TextModulePanel.AfterMinimize += this.TextModulePanelOnAfterMinimize;
            viewModel.TextModulePanel.AfterMaximize += this.TextModulePanelOnAfterMaximize;
            viewModel.TextModulePanel.RequestInsertTextModule += this.TextModulePanelOnRequestInsertTextModule;
          }
        };
    }

    public string CheckMarkSubtitleFontFamily { get; }

    private void TextModulePanelOnRequestInsertTextModule(object sender, TextModuleEventArgs args)
    {
      var viewModel = (ReportCardViewModel)this.DataContext;
      var judgement = viewModel.CurrentJudgement;
      // The container generated for the current judgement is searched depth-first for its first
      // TextBox. If that judgement has no realized container, textBox is null and nothing is
      // inserted.
      var textBox = FindVisualChild<TextBox>(this.JudgementItemsControl.ItemContainerGenerator.ContainerFromItem(judgement) as ContentPresenter);
      var student = viewModel.CurrentStudent;
      if (textBox != null && student != null)
      {
        var textModule = args.TextModule;
        if (textModule != null)
        {
          var oldLength = textBox.Text.Length;
          // Any selection is collapsed and the caret is moved to its end, so the module goes after
          // the selected text instead of replacing it. For example, a selection starting at 2 with
          // length 3 leaves the caret at 5.
          if (textBox.SelectionLength > 0)
          {
            var selectionLength = textBox.SelectionLength;
            textBox.SelectionLength = 0;
            textBox.CaretIndex += selectionLength;
          }

          textModule.InsertIntoTextBox(textBox, student);

          // newLength is the net growth of the text. For example, if the text goes from 10 to 25
          // characters and the caret ends at 20, characters 5 to 19 become selected.
          var newLength = textBox.Text.Length - oldLength;
          if (newLength > 0)
          {
            var caretIndex = textBox.CaretIndex;
            textBox.SelectionStart = caretIndex - newLength;
            textBox.SelectionLength = newLength;
          }

          // Only modules with no colour flag and IsFavorite equal to false are recorded in
          // RecentlyUsed.
          if (!textModule.IsYellow && !textModule.IsGreen && !textModule.IsBlue && !textModule.IsViolet && !textModule.IsRed && textModule.IsFavorite == false)
          {
            RecentlyUsed.AddTextModule(textModule);
          }
        }
      }
    }

    /// <summary>
    /// While the panel is minimized the splitter is disabled and MinWidth is 0, so the column can
    /// shrink to the panel's stored width.
    /// </summary>
    private void TextModulePanelOnAfterMinimize(object sender, EventArgs args)
    {
      var viewModel = (ReportCardViewModel)this.DataContext;
      this.TextModuleSplitter.IsEnabled = false;
      this.TextModuleSelectionColumnDefinition.MinWidth = 0;
      this.TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);
    }

    private void TextModulePanelOnAfterMaximize(object sender, EventArgs args)
    {
      var viewModel = (ReportCardViewModel)this.DataContext;
      this.TextModuleSplitter.IsEnabled = true;
      this.TextModuleSelectionColumnDefinition.MinWidth = 240;
      this.TextModuleSelectionColumnDefinition.Width = new GridLength(viewModel.TextModulePanel.Width);
    }

    /// <summary>
    /// The first TextBox inside the expander carries its judgement in Tag. That judgement is made
    /// current and the box is focused.
    /// </summary>
    private void JudgementExpanderExpanded(object sender, RoutedEventArgs args)
    {
      if (sender is Expander expander)
      {
        var textBox = expander.FindChildren<TextBox>().FirstOrDefault();
        if (textBox != null)
        {
          var viewModel = (ReportCardViewModel)this.DataContext;
          viewModel?.SetCurrentJudgementCommand.Execute(textBox.Tag);
          textBox.Focus();
        }
      }
    }

    private void GradesExpanderExpanded(object sender, RoutedEventArgs args)
    {
      this.UnsetCurrentJudgement();
    }

    private void GradeComboBoxGotFocus(object sender, RoutedEventArgs args)
    {
      this.UnsetCurrentJudgement();
    }

    /// <summary>
    /// Expanding the grades section or focusing a grade box clears the current judgement, except
    /// while IsLoading is still true.
    /// </summary>
    private void UnsetCurrentJudgement()
    {
      var viewModel = (ReportCardViewModel)this.DataContext;
      if (viewModel != null && viewModel.IsLoading == false)
      {
        viewModel.CurrentJudgement = null;
      }
    }

    /// <summary>
    /// The last judgement text box that received a mouse press, or null. JudgementTextBox_OnLoaded
    /// compares its Rating's Subject with that of newly loaded text boxes.
    /// </summary>
    private TextBox activeTextBox;

    private void JudgementTextBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (sender is TextBox textBox)
      {
        this.activeTextBox = textBox;
        var viewModel = (ReportCardViewModel)this.DataContext;
        // Clicking the box of the current judgement keeps the default mouse handling, so the caret
        // lands where clicked. Any other box is made current and focused, with a caret at 0 moved
        // to the end of the text. The event is then marked handled so the click does not move the
        // caret again.
        if (ReferenceEquals(viewModel.CurrentJudgement, textBox.Tag))
        {
          e.Handled = false;
        }
        else
        {
          viewModel.SetCurrentJudgementCommand.Execute(textBox.Tag);
          if (!textBox.IsFocused)
          {
            textBox.Focus();
            if (textBox.CaretIndex <= 0)
            {
              textBox.CaretIndex = textBox.Text?.Length ?? 0;
            }
          }

          e.Handled = true;
        }
      }
      else
      {
        this.activeTextBox = null;
      }
    }

    /// <summary>
    /// The Ctrl flag is true only when Control is the sole modifier held. ExecuteAction also checks
    /// the physical Ctrl keys itself.
    /// </summary>
    private void JudgementTextBoxPreviewKeyUp(object sender, KeyEventArgs e)
    {
      if (sender is TextBox textBox)
      {
        this.ExecuteAction(textBox, e.Key, Keyboard.Modifiers == ModifierKeys.Control);
      }
    }

    private void ActionsButtonClick(object sender, RoutedEventArgs e)
    {
      if (sender is Button button)
      {
        if (button.Tag is Popup popup)
        {
          popup.IsOpen = true;
        }
      }
    }

    /// <summary>
    /// The popup is closed first. The chosen entry is matched by the key tokens it contains, and
    /// each token found runs its action. "(STRG + F5)" does not contain "(F5)", so only the Ctrl
    /// variant runs for it.
    /// </summary>
    private void ActionsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (sender is ListBox listBox)
      {
        if (listBox.Parent is Popup popup)
        {
          popup.IsOpen = false;
        }

        if (listBox.SelectedItem != null)
        {
          // The list items must be strings, or this cast throws.
          var content = (String)listBox.SelectedItem;
          if (content.Contains("(F3)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.F3);
          }

          if (content.Contains("(F4)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.F4);
          }

          if (content.Contains("(F5)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.F5);
          }

          if (content.Contains("(STRG + F5)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.F5, true);
          }

          if (content.Contains("(F6)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.F6);
          }

          if (content.Contains("(F7)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.F7);
          }

          if (content.Contains("(F8)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.F8);
          }

          if (content.Contains("(F9)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.F9);
          }

          if (content.Contains("(STRG + #)"))
          {
            this.ExecuteAction(listBox.Tag as TextBox, Key.Oem2, true);
          }

          // Resetting the selection lets the same entry be chosen again. The SelectionChanged this
          // raises is skipped by the null check.
          listBox.SelectedItem = null;
        }
      }
    }

    /// <summary>
    /// Nothing happens without a current student. If no branch sets text, it stays null and nothing
    /// is inserted. isFirstName and isSameName are passed through to InsertText.
    /// </summary>
    private void ExecuteAction(TextBox textBox, Key key, Boolean isLeftCtrl = false)
    {
      var viewModel = (ReportCardViewModel)this.DataContext;
      if (viewModel?.CurrentStudent != null)
      {
        var isFirstName = false;
        var isSameName = false;
        String text = null;
        // F3 and F4 need a current judgement and a ClassYear. F4 steps back one term: year 10 term
        // 1 becomes year 9 term 2, and year 10 term 2 becomes year 10 term 1. A negative year
        // shows the "no history" message instead.
        if (key == Key.F3 || key == Key.F4)
        {
          if (viewModel.CurrentJudgement != null)
          {
            if (viewModel.CurrentSchoolClass.ClassYear != null)
            {
              var year = viewModel.CurrentSchoolClass.GetClassYear();
              var term = viewModel.CurrentSchoolClass.GetClassTerm();
              if (key == Key.F3)
              {
                year--; // F3 nimmt das gleiche Halbjahr des Vorjahres, z.B. wenn der Schüler gerade das 2. Halbjahr 10 macht, dann wird der Text vom 2. Halbjahr 9 genommen, das 1. Halbjahr 10 war überhaupt noch nicht bewertet.
              }
              else
              {
                if (term == 1) // die Termine sind 1 und 2
                {
                  year--;
                  term = 2;
                }
                else
                {
                  term = 1;
                }
              }
              if (year >= 0)
              {
                // Empty or whitespace history text is not inserted, and the message shows the
                // year.term that was looked up.
                var value = viewModel.CurrentJudgement.GetValue(year, term);
                if (!String.IsNullOrWhiteSpace(value))
                {
                  text = value;
                  isSameName = true;
                }
                else
                {
                  Dialog.ShowInfo($"Für dieses Fach ist in der Historie ({year}.{term}) kein Text vorhanden");
                }
              }
              else
              {
                Dialog.ShowInfo("Für diesen Jahrgang gibt es keine Historie");
              }
            }
          }
        }
        if (key == Key.F5)
        {
          // With the Ctrl flag passed in, F5 inserts ProperName instead of FirstName. A physically
          // held Ctrl key alone does not change this.
          text = (isLeftCtrl) ? viewModel.CurrentStudent.ProperName : viewModel.CurrentStudent.FirstName;
          isFirstName = true;
        }
        if (key == Key.F6)
        {
          // F6 to F9 choose between two pronoun forms. Any Gender other than "m", including null,
          // gives the second form.
          text = (viewModel.CurrentStudent.Gender == "m" ? "Er" : "Sie");
        }
        if (key == Key.F7)
        {
          text = (viewModel.CurrentStudent.Gender == "m" ? "Sein" : "Ihr");
        }
        if (key == Key.F8)
        {
          text = (viewModel.CurrentStudent.Gender == "m" ? "Seine" : "Ihre");
        }
        if (key == Key.F9)
        {
          text = (viewModel.CurrentStudent.Gender == "m" ? "Ihm" : "Ihr");
        }

        // Ctrl plus Oem2 copies the previous student's text for the same subject. Subjects are
        // compared by reference. An index of 0 or -1 (student not in the list) inserts nothing.
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || isLeftCtrl || Keyboard.IsKeyDown(Key.RightCtrl))
        {
          if (key == Key.Oem2 && viewModel.CurrentJudgement != null)
          {
            var index = viewModel.Students.IndexOf(viewModel.CurrentStudent);
            if (index > 0)
            {
              var lastRating = viewModel.Students[index - 1].Ratings.FirstOrDefault(r => ReferenceEquals(r.Subject, viewModel.CurrentJudgement.Subject));
              if (lastRating != null)
              {
                var lastText = lastRating.Current;
                if (!String.IsNullOrWhiteSpace(lastText))
                {
                  text = lastText;
                  isSameName = true;
                }
                else
                {
                  Dialog.ShowInfo("Für den vorigen Schüler ist in diesem Fach kein Text eingetragen");
                }
              }
            }
          }
        }
        if (text != null)
        {
          ReportCardViewModel.InsertText(textBox, text, isFirstName, isSameName);
        }
      }
    }

    /// <summary>
    /// When a judgement box loads whose Rating has the same Subject as the last clicked box's
    /// Rating, that Rating becomes current and the new box takes focus.
    /// </summary>
    private void JudgementTextBox_OnLoaded(object sender, RoutedEventArgs e)
    {
      if (sender is TextBox textBox && this.activeTextBox != null)
      {
        var oldRating = this.activeTextBox.Tag as Rating;
        var newRating = textBox.Tag as Rating;
        if (oldRating != null && newRating != null)
        {
          if (oldRating.Subject == newRating.Subject)
          {
            ((ReportCardViewModel)this.DataContext).SetCurrentJudgementCommand.Execute(newRating);
            textBox.Focus();
          }
        }
      }
    }

    /// <summary>
    /// When the element becomes invisible, every Interactivity behavior attached to it is detached.
    /// </summary>
    private void UIElement_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if ((bool?)e.NewValue == false)
      {
        foreach (var behavior in Interaction.GetBehaviors(sender as UIElement))
        {
          behavior.Detach();
        }
      }
    }

    /// <summary>
    /// Copy is allowed only for a panel/module tuple. A Win32Exception from GetData is logged and
    /// leaves the effect at None. The event is marked handled so the TextBox's own drag handling
    /// does not override the effect.
    /// </summary>
    private void JudgementTextBoxPreviewDragOver(object sender, DragEventArgs args)
    {
      Tuple<TextModulePanelViewModel, TextModuleViewModel> data = null;
      try
      {
        data = args.Data.GetData(typeof(Tuple<TextModulePanelViewModel, TextModuleViewModel>)) as Tuple<TextModulePanelViewModel, TextModuleViewModel>;
      }
      catch (Win32Exception e)
      {
        Engine.Core.Event.LogException(e, true);
      }
      args.Effects = data == null ? DragDropEffects.None : DragDropEffects.Copy;
      args.Handled = true;
    }

    /// <summary>
    /// This uses the same selection and caret steps as the insert request. Although CurrentStudent
    /// must be set, the module is filled in with the panel's PreviewStudent.
    /// </summary>
    private void JudgementTextBoxDrop(object sender, DragEventArgs args)
    {
      if (!(sender is TextBox textBox))  return;
      if (!(this.DataContext is ReportCardViewModel viewModel))  return;
      if (viewModel.CurrentStudent == null) return;

      var oldLength = textBox.Text.Length;
      if (textBox.SelectionLength > 0)
      {
        var selectionLength = textBox.SelectionLength;
        textBox.SelectionLength = 0;
        textBox.CaretIndex += selectionLength;
      }
      new DropTarget<Tuple<TextModulePanelViewModel, TextModuleViewModel>>(
          t => DragDropEffects.Copy,
          t => this.DropTextModule(t.Item1, t.Item2, textBox))
        .Drop(args.Data);
      var newLength = textBox.Text.Length - oldLength;
      if (newLength > 0)
      {
        var caretIndex = textBox.CaretIndex;
        textBox.SelectionStart = caretIndex - newLength;
        textBox.SelectionLength = newLength;
      }

      args.Handled = true;
    }

    private void DropTextModule(TextModulePanelViewModel textModulePanelViewModel, TextModuleViewModel textModuleViewModel, TextBox textBox)
    {
      var textModule = textModuleViewModel.TextModule;
      textModule.InsertIntoTextBox(textBox, textModulePanelViewModel.PreviewStudent);

      if (!textModule.IsYellow && !textModule.IsGreen && !textModule.IsBlue && !textModule.IsViolet && !textModule.IsRed && textModule.IsFavorite == false)
      {
        RecentlyUsed.AddTextModule(textModule);
      }
    }

    /// <summary>
    /// Depth-first, pre-order search that returns the first descendant of type T. It returns null
    /// for a null start or when no such descendant exists.
    /// </summary>
    private static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
    {
      if (depObj != null)
      {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
        {
          var child = VisualTreeHelper.GetChild(depObj, i);
          if (child is T)
          {
            return (T)child;
          }

          var childOfChild = FindVisualChild<T>(child);
          if (childOfChild != null)
          {
            return childOfChild;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// The panel's actual width is stored in the view model, which Loaded, minimize and maximize
    /// use to size the column.
    /// </summary>
    private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      var container = (FrameworkElement)sender;
      var viewModel = (ReportCardViewModel)this.DataContext;
      viewModel.TextModulePanel.Width = container.ActualWidth;
    }
  }
}
