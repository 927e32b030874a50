/*
 * Gives a Grid a drag handle: a small triangle in its bottom-right corner that sets the grid's
 * Width and Height from pointer movement measured in main-window coordinates. Init builds the
 * handle and hooks its mouse events, and the handle joins the grid's children when the grid raises
 * Initialized. Free unhooks everything and removes the handle, whether it is reached from Unloaded
 * or from detaching. A press captures the mouse and sets keyboard focus aside, moves resize the
 * grid, and a release ends capture and restores focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;

using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.Views;

namespace Jalbebex.Ttg.Engine.Behaviors
{
  /// <summary>
  ///   Ermöglicht die Größenänderung des Grids per Mausverschiebung. Wird im Regelfall für ein fensterähnliches Control benutzt.
  /// </summary>
  public sealed class ResizeBehavior: Behavior<Grid>
  {
    /// <summary>
    /// isInitialized is never reset, so setup runs at most once per instance, even after Free.
    /// </summary>
    private bool isInitialized = false;
    private bool isFree = false;

    private Window mainWindow = null;
    private Grid grid = null;
    private Polygon toggle = null;

    /// <summary>
    /// isMouseDown gates the moves, previousPosition is the last pointer point, and previousWidth
    /// and previousHeight hold the last applied size.
    /// </summary>
    private bool isMouseDown = false;
    private Point previousPosition = new Point();
    private double previousWidth = 0;
    private double previousHeight = 0;
    private IInputElement focusedElement = null;

    protected override void OnAttached()
    {
      base.OnAttached();

      Init();
    }

    protected override void OnDetaching()
    {
      Free();

      base.OnDetaching();
    }

    //##########################################################################

    private void AssociatedObjectUnloaded(object sender, RoutedEventArgs args)
    {
      Free();
    }

    //##########################################################################

    private void Init()
    {
      if (isInitialized == true)
        return;

      AssociatedObject.Unloaded += AssociatedObjectUnloaded;

      // Referennen
      mainWindow = Application.Current.MainWindow;
      grid = AssociatedObject;

      //------------------------------------------------------------------------
      // Toggle
      PointCollection points = new PointCollection
      {
        new Point(1, 1),
        new Point(1, 0),
        new Point(0, 1)
      };
      
      // With Stretch.Fill, the three points draw a right triangle that fills the 12 by 12 box,
      // with its right angle at the bottom-right corner where the alignments pin it.
      toggle = new Polygon
      {
        HorizontalAlignment = HorizontalAlignment.Right,
        VerticalAlignment = VerticalAlignment.Bottom,
        Points = points,
        Width = 12,
        Height = 12,
        Stretch = Stretch.Fill,
        Stroke = (SolidColorBrush)Application.Current.FindResource("FrameBrush"),
        Fill = (SolidColorBrush)Application.Current.FindResource("DarkBrushForeground"),
        StrokeThickness = 1,
        ToolTip = "Hier klicken und ziehen um die Größe des Fensters zu ändern."
      };

      Trigger inMouseOver = new Trigger
      {
        Property = Polygon.IsMouseOverProperty,
        Value = true
      };

      // The SizeNWSE cursor shows only while the pointer is over the handle.
      inMouseOver.Setters.Add(new Setter(Polygon.CursorProperty, System.Windows.Input.Cursors.SizeNWSE));

      Style style = new Style();
      style.Triggers.Add(inMouseOver);

      toggle.Style = style;

      //------------------------------------------------------------------------
      // Events
      toggle.MouseLeftButtonDown += ToggleMouseLeftButtonDown;
      toggle.MouseLeftButtonUp += ToggleMouseLeftButtonUp;
      toggle.MouseMove += ToggleMouseMove;

      grid.Initialized += GridInitialized;

      isInitialized = true;
    }

    private void Free()
    {
      if (isInitialized && !isFree)
      {
        toggle.MouseLeftButtonDown -= ToggleMouseLeftButtonDown;
        toggle.MouseLeftButtonUp -= ToggleMouseLeftButtonUp;
        toggle.MouseMove -= ToggleMouseMove;

        grid.Initialized -= GridInitialized;

        if(grid.Children.Contains(toggle))
          grid.Children.Remove(toggle);

        AssociatedObject.Unloaded -= AssociatedObjectUnloaded;

        isFree = true;
      }
    }

    //##########################################################################

    #region Events
    private void GridInitialized(object sender, EventArgs e)
    {
      // The check prevents a second copy if Initialized is raised again.
      if (grid.Children.Contains(toggle) == false)
        grid.Children.Add(toggle);
    }

    /// <summary>
    ///   Wird aufgerufen, wenn die linke Maus-Taste gedrückt wurde.
    /// </summary>
    /// <param name="sender">Der Auslöser im Sinne des Eventhandlers.</param>
    /// <param name="e">Die Parameter der Maus-Taste.</param>
    private void ToggleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Baseline for the drag: the pointer in main-window coordinates and the grid's rendered
      // size.
      previousPosition = e.GetPosition(mainWindow);
      previousWidth = grid.ActualWidth;
      previousHeight = grid.ActualHeight;

      isMouseDown = true;

      // Move Child Window to Top
      if (grid.Parent is ChildWindowView)
        ChildWindow.MoveToTop((ChildWindowView)grid.Parent);     

      // Remove focus from all controls (ComboBox fix)
      focusedElement = Keyboard.FocusedElement;
      Keyboard.ClearFocus();

      // Capture keeps MouseMove and MouseLeftButtonUp arriving after the pointer leaves the
      // 12-pixel handle; setting Handled stops the press from bubbling further.
      toggle.CaptureMouse();
      e.Handled = true;
    }
    /// <summary>
    ///   Wird aufgerufen, wenn die linke Maus-Tase losgelassen wird.
    /// </summary>
    /// <param name="sender">Der Auslöser im Sinne des Eventhandlers.</param>
    /// <param name="e">Die Parameter der Maus-Taste.</param>
    private void ToggleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (isMouseDown)
      {
        toggle.ReleaseMouseCapture();

        // Restore focus to previous control
        Keyboard.Focus(focusedElement);

        isMouseDown = false;
      }
    }
    /// <summary>
    ///   Wird aufgerufen, wenn die Maus verschoben wird.
    /// </summary>
    /// <param name="sender">Der Auslöser im Sinne des Eventhandlers.</param>
    /// <param name="e">Die Parameter des Maus-Events.</param>
    private void ToggleMouseMove(object sender, MouseEventArgs e)
    {
      if (isMouseDown)
      {
        Point position = e.GetPosition(mainWindow);

        // Each move adds only the step since the last move: a 300 by 200 grid with the pointer
        // going from (500, 400) to (520, 390) becomes 320 by 190.
        double differenceX = position.X - previousPosition.X;
        double differenceY = position.Y - previousPosition.Y;

        // This advances even when the size below is rejected, so motion made while the result
        // would be zero or negative is not carried over.
        previousPosition = position;

        Double width = previousWidth + differenceX;
        Double height = previousHeight + differenceY;

        // Negative Width or Height are possible.
        if (width > 0 && height > 0)
        {
          grid.Width = width;
          grid.Height = height;

          previousWidth = width;
          previousHeight = height;
        }         
      }
    }
    #endregion

    //##########################################################################
  }
}
