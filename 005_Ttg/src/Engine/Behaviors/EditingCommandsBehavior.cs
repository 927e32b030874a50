/*
 * Gives a TextBox a small floating toolbar: while the box has keyboard focus, a popup above its
 * right edge offers undo, redo, cut, copy, paste, clear-all and a character-map button. Init and
 * Free subscribe and unsubscribe the focus, Unloaded and parent-window events, so an unload
 * releases the handlers and the next Loaded restores them. The popup is built on the first focus
 * and then reused. Losing focus stores the caret and hides the popup, regaining focus restores
 * both, and moving or resizing the window closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Jalbebex.Ttg.Engine.Actions;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Engine.Behaviors
{
  /// <summary>
  ///   Ermöglicht, einen <see cref="TextBox"/> um erweiterte Editing-Kommandos (z.B. Undo und Redo) zu erweitern.
  /// </summary>
  public sealed class EditingCommandsBehavior : Behavior<TextBox>
  {
    /// <summary>
    /// Init is skipped only while set up and not freed, so it runs on first attach and again after
    /// each Free.
    /// </summary>
    private bool isInitialized = false;
    private bool isFree = false;

    //##########################################################################

    private RelayCommand deleteCommand;
    /// <summary>
    /// Built by the first ShowPopup and kept for the behavior's lifetime.
    /// </summary>
    private Popup popup = null;

    /// <summary>
    /// Outer popup size, summed once while building: seven 24-pixel buttons plus margins of 18 plus
    /// 6 give width 192, and 24 plus 7 give height 31.
    /// </summary>
    private double width = 0;
    private double height = 0;
    /// <summary>
    /// Null until the box first loses focus, so the first focus puts the caret after the last
    /// character.
    /// </summary>
    private int? caretIndex = null;

    #region Window
    /// <summary>
    /// Taken at Init; when it is null (no window yet), moves and resizes are not watched.
    /// </summary>
    private Window parentWindow = null;
    #endregion

    //##########################################################################

    /// <summary>
    ///   Initialisiert eine neue Instanz von <see cref="EditingCommandsBehavior"/>.
    /// </summary>
    public EditingCommandsBehavior()
    {
      deleteCommand = new RelayCommand(DeleteAllText, CanDeleteAllText, "Löscht den gesamten Inhalt aus dem Textfeld");
    }

    //##########################################################################

    /// <summary>
    ///   Initialisiert das Verhalten bei dem Aktivieren.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();

      Init();
    }

    /// <summary>
    ///   Entfernt das Verhalten vom Assoziierten Objekt.
    /// </summary>
    protected override void OnDetaching()
    {
      // Drops a Loaded handler that AssociatedObjectUnloaded may have left pending, since Free
      // does not touch Loaded.
      AssociatedObject.Loaded -= AssociatedObjectLoaded;
      Free();

      base.OnDetaching();
    }

    #region Controls
    private void AssociatedObjectUnloaded(object sender, RoutedEventArgs args)
    {
      Free();
      // Re-arms setup, so a box that is removed from the visual tree and added again gets its
      // handlers back; AssociatedObjectLoaded unsubscribes itself, so this runs once per unload.
      AssociatedObject.Loaded += AssociatedObjectLoaded;
    }

    private void AssociatedObjectLoaded(object sender, RoutedEventArgs args)
    {
      AssociatedObject.Loaded -= AssociatedObjectLoaded;
      Init();
    }
    #endregion

    #region Caret
    /// <summary>
    ///   Wird aufgerufen, wenn der Cursor erhalten wird.
    /// </summary>
    private void OnGotKeyboardFocus(object sender, RoutedEventArgs args)
    {
      // Clamps the stored caret to the current text, which may have shrunk while the box was
      // unfocused: a stored 12 with text length 5 becomes 5.
      if (!caretIndex.HasValue || caretIndex > AssociatedObject.Text.Length)
        caretIndex = AssociatedObject.Text.Length;

      if (AssociatedObject.CaretIndex != caretIndex.Value)
        AssociatedObject.CaretIndex = caretIndex.Value;

      ShowPopup();
    }

    /// <summary>
    ///   Wird aufgerufen, wenn der Cursor verloren wird.
    /// </summary>
    private void OnLostKeyboardFocus(object sender, RoutedEventArgs args)
    {
      caretIndex = AssociatedObject.CaretIndex;
      HidePopup();
    }
    #endregion

    #region Window
    private void OnWindowLocationChanged(object sender, EventArgs e)
    {
      // A popup is a separate window and does not follow its owner, so it is closed; clearing
      // focus means the next focus gain reopens it at the new place.
      if (popup != null && popup.IsOpen)
      {
        HidePopup();
        Keyboard.ClearFocus();
      }
    }

    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (popup != null && popup.IsOpen)
      {
        HidePopup();
        Keyboard.ClearFocus();
      }      
    }
    #endregion

    //##########################################################################

    #region Helpers
    //--------------------------------------------------------------------------

    private static DependencyObject GetScrollViewer(DependencyObject o)
    {
      // Return the DependencyObject if it is a ScrollViewer
      if (o is ScrollViewer)
        return o;

      // Depth-first search that returns the first ScrollViewer, starting with o itself, or null
      // when the subtree holds none.
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(o); i++)
      {
        DependencyObject child = GetScrollViewer(VisualTreeHelper.GetChild(o, i));
        if (child != null)
          return child;
      }

      return null;
    }
    //--------------------------------------------------------------------------
    public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
    {
      // Adds each matching descendant without searching inside a match, so T elements nested in a
      // match are skipped.
      List<T> visualCollection = new List<T>();
      GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
      return visualCollection;
    }

    //--------------------------------------------------------------------------
    private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
    {
      int count = VisualTreeHelper.GetChildrenCount(parent);
      for (int i = 0; i < count; i++)
      {
        DependencyObject child = VisualTreeHelper.GetChild(parent, i);
        if (child is T)
          visualCollection.Add(child as T);
        else if (child != null)
          GetVisualChildCollection(child, visualCollection);
      }
    }
    #endregion

    //##########################################################################

    #region Command
    private void ShowPopup()
    {
      if (AssociatedObject == null)
        return;

      if (popup == null)
      {
        // Relative placement measures the offsets from the text box's top-left corner.
        popup = new Popup
        {
          Placement = PlacementMode.Relative,
          PlacementTarget = AssociatedObject,
          AllowsTransparency = true
        };

        #region Buttons
        // The last argument is the left margin: 5 starts a group and 1 joins the previous one,
        // giving undo/redo, cut/copy/paste, delete, and character map.
        IList<Button> buttons = new List<Button>
        {
          CreateButton(ApplicationCommands.Undo, ApplicationCommands.Undo.Text + " (STRG+Z)", "pack://application:,,,/Ttg;component/Engine/Resources/Small/undo.png", 0),
          CreateButton(ApplicationCommands.Redo, ApplicationCommands.Redo.Text + " (STRG+Y)", "pack://application:,,,/Ttg;component/Engine/Resources/Small/redo.png", 1),
          CreateButton(ApplicationCommands.Cut, ApplicationCommands.Cut.Text + " (STRG+X)", "pack://application:,,,/Ttg;component/Engine/Resources/Small/cut.png", 5),
          CreateButton(ApplicationCommands.Copy, ApplicationCommands.Copy.Text + " (STRG+C)", "pack://application:,,,/Ttg;component/Engine/Resources/Small/copy.png", 1),
          CreateButton(ApplicationCommands.Paste, ApplicationCommands.Paste.Text + " (STRG+V)", "pack://application:,,,/Ttg;component/Engine/Resources/Small/paste.png", 1),
          CreateButton(deleteCommand, deleteCommand.Text, "pack://application:,,,/Ttg;component/Engine/Resources/Small/delete.png", 5)
        };

        //------------------------------------------------------------------------
        Button charmapButton = CreateButton(null, "Öffnet die Zeichentabelle", "pack://application:,,,/Ttg;component/Engine/Resources/Small/keyboard_key.png", 5);
        // This button has no command; a Click event trigger runs ExecuteCharMapAction instead.
        System.Windows.Interactivity.EventTrigger charmapTrigger = new System.Windows.Interactivity.EventTrigger("Click");

        charmapTrigger.Actions.Add(new ExecuteCharMapAction());
        Interaction.GetTriggers(charmapButton).Add(charmapTrigger);

        buttons.Add(charmapButton);
        #endregion

        StackPanel stackPanel = new StackPanel { Orientation = Orientation.Horizontal };

        foreach (Button button in buttons)
        {
          width += (button.Margin.Left + button.Width);
          stackPanel.Children.Add(button);
        }

        height += 24;

        // The casts require both application resources to be SolidColorBrush instances.
        SolidColorBrush foreground = (SolidColorBrush)Application.Current.Resources["ForegroundBrush"];
        SolidColorBrush background = (SolidColorBrush)Application.Current.Resources["BackgroundBrush"];

        Border border = new Border
        {
          Padding = new Thickness(2),
          BorderThickness = new Thickness(1),
          CornerRadius = new CornerRadius(4),
          Child = stackPanel,
          BorderBrush = foreground,
          Background = background
        };

        width += 6;
        height += 7;

        popup.Child = border;
      }

      // Recomputed on every show because the box's width may have changed since the popup was
      // built.
      SetPosition();

      // A read-only box keeps the popup closed; the check repeats on each focus gain.
      popup.IsOpen = !AssociatedObject.IsReadOnly;
    }

    private void SetPosition()
    {
      // Right-aligns the popup with the box and lifts it by its own height: a 300-wide box gives
      // offsets 108 and -31.
      popup.HorizontalOffset = AssociatedObject.ActualWidth - width;
      popup.VerticalOffset = -height;
    }

    #region Helper
    private Button CreateButton(ICommand command, string toolTip, string imageLink, int leftMargin)
    {
      // CommandTarget sends the application commands to this box even when keyboard focus is
      // elsewhere.
      Button button = new Button
      {
        Margin = new Thickness(leftMargin, 0, 0, 0),
        Padding = new Thickness(0, 0, 0, 0),
        Width = 24,
        Height = 24,
        Command = command,
        CommandTarget = AssociatedObject,
        ToolTip = toolTip
      };

      BitmapImage bug = new BitmapImage();
      bug.BeginInit();
      bug.UriSource = new Uri(imageLink, UriKind.Absolute);
      bug.EndInit();

      button.Content = new Image
      {
        Width = 16,
        Height = 16,
        Source = bug
      };

      button.Click += OnButtonClick;

      return button;
    }

    private void OnButtonClick(object sender, RoutedEventArgs args)
    {
      if (AssociatedObject == null)
        return;

      Button button = sender as Button;

      if (button == null)
        throw new InvalidOperationException("Sender must be of type 'Button'.");

      // Refocusing raises GotKeyboardFocus, which restores the caret and shows the toolbar again.
      AssociatedObject.Focus();
    }
    #endregion

    private void HidePopup()
    {
      if (AssociatedObject == null)
        return;

      // Pressing a toolbar button takes focus from the box first; staying open while the mouse is
      // over the popup lets that click finish.
      if (popup != null && popup.IsMouseOver == false)
        popup.IsOpen = false;
    }

    //--------------------------------------------------------------------------

    private void DeleteAllText(object parameter)
    {
      if (AssociatedObject == null)
        return;

      AssociatedObject.Clear();
    }

    private bool CanDeleteAllText(object parameter)
    {
      if (AssociatedObject == null)
        return false;

      // False for null or empty text, so the delete command reports that it cannot execute on an
      // empty box.
      return !String.IsNullOrEmpty(AssociatedObject.Text);
    }
    #endregion

    //##########################################################################

    private void Init()
    {
      if (isInitialized && !isFree)
        return;

      AssociatedObject.Unloaded += AssociatedObjectUnloaded;
      AssociatedObject.GotKeyboardFocus += OnGotKeyboardFocus;
      AssociatedObject.LostKeyboardFocus += OnLostKeyboardFocus;

      //Init Window
      parentWindow = Window.GetWindow(AssociatedObject);

      if (parentWindow != null)
      {
        parentWindow.SizeChanged += OnWindowSizeChanged;
        parentWindow.LocationChanged += OnWindowLocationChanged;
      }

      isInitialized = true;
      // Clearing isFree lets a later Free unsubscribe again.
      isFree = false;
    }

    private void Free()
    {
      if (isInitialized && !isFree)
      {
        AssociatedObject.GotKeyboardFocus -= OnGotKeyboardFocus;
        AssociatedObject.LostKeyboardFocus -= OnLostKeyboardFocus;

        //Free Window
        if (parentWindow != null)
        {
          parentWindow.SizeChanged -= OnWindowSizeChanged;
          parentWindow.LocationChanged -= OnWindowLocationChanged;
        }
        
        // Removed because the next Init adds it again, which would otherwise attach the handler
        // twice.
        AssociatedObject.Unloaded -= AssociatedObjectUnloaded;

        isFree = true;
      }
    }
    //##########################################################################
  }
}
