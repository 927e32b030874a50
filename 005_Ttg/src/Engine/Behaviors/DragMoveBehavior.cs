/*
 * A behavior that lets a Grid be dragged by its direct child Border named "MainBorder". A left
 * press on that border records the pointer position relative to the main window. It also raises a
 * ChildWindowView parent to the top, saves and clears keyboard focus, and captures the mouse. Each
 * move adds the pointer delta to the existing RenderTransform. The move is applied only while at
 * least half the element stays within MainWindow.ChildWindowContainer. Release ends the capture
 * and restores the saved focus.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.Views;

namespace Jalbebex.Ttg.Engine.Behaviors
{
    public sealed class DragMoveBehavior : Behavior<Grid>
    {
        /// <summary>
        /// Set once by Init; Free does not reset it and there is no Loaded handler, so a freed
        /// instance does not subscribe again.
        /// </summary>
        private bool                isInitialized;
        private bool                isFree;
        
        private Window              mainWindow;
        private Grid                element;
        private Point               previousPosition;
        private bool                isMouseDown;
        private IInputElement       focusedElement;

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
        
        private void AssociatedObjectUnloaded(object sender, RoutedEventArgs args)
        {
            Free();
        }
        
        private void Init()
        {
            if (!this.isInitialized)
            {
                this.AssociatedObject.Unloaded += AssociatedObjectUnloaded;

                // Positions are measured against the main window and not the dragged grid, because
                // the grid itself moves and its own coordinates would shift under the pointer.
                this.mainWindow = Application.Current.MainWindow;
                this.element    = this.AssociatedObject;
                this.element.MouseLeftButtonDown += AssociatedObjectMouseLeftButtonDown;
                this.element.MouseLeftButtonUp += AssociatedObjectMouseLeftButtonUp;
                this.element.MouseMove += AssociatedObjectMouseMove;
                this.isInitialized = true;
            }
        }

        private void Free()
        {
            if (this.isInitialized && !this.isFree)
            {
                this.element.MouseLeftButtonDown -= AssociatedObjectMouseLeftButtonDown;
                this.element.MouseLeftButtonUp   -= AssociatedObjectMouseLeftButtonUp;
                this.element.MouseMove           -= AssociatedObjectMouseMove;
                this.AssociatedObject.Unloaded -= AssociatedObjectUnloaded;
                this.isFree = true;
            }
        }

        private void AssociatedObjectMouseLeftButtonDown(object                      sender, 
                                                         MouseButtonEventArgs        e)
        {
            Point relativePosition = e.GetPosition(this.element);

            // Only direct children are searched; with no such Border the drag never starts.
            Border mainBorder = (Border)this.element.Children.Cast<object>().FirstOrDefault(c => c is Border && ((Border)c).Name == "MainBorder");
            if (mainBorder != null)
            {
                // InputHitTest returns the deepest element under the point. The drag starts only
                // when that is the border itself, so clicks on controls inside the border behave
                // normally.
                object v = mainBorder.InputHitTest(relativePosition);
                if ((v is Border) && ((Border)v).Name == "MainBorder")
                {
                    this.previousPosition = e.GetPosition(this.mainWindow);
                    isMouseDown = true;

                    if (this.element.Parent is ChildWindowView)
                    {
                        Jalbebex.Ttg.Engine.UI.ChildWindow.MoveToTop((ChildWindowView)this.element.Parent);
                    }

                    // Focus is stashed and cleared during the drag, then handed back in the
                    // button-up handler.
                    this.focusedElement = Keyboard.FocusedElement;
                    Keyboard.ClearFocus();

                    // Capture keeps move and up events coming when the pointer outruns the grid.
                    this.element.CaptureMouse();
                }
            }
        }
        
        private void AssociatedObjectMouseLeftButtonUp(object                      sender,
                                                       MouseButtonEventArgs        e)
        {
            if (isMouseDown)
            {
                this.element.ReleaseMouseCapture();
                System.Windows.Input.Keyboard.Focus(this.focusedElement);

                isMouseDown = false;
            }
        }
        
        private void AssociatedObjectMouseMove(object                      sender, 
                                               MouseEventArgs              e)
        {
            if (isMouseDown)
            {
                var position = e.GetPosition(this.mainWindow);

                var offsetX = position.X - this.previousPosition.X;
                var offsetY = position.Y - this.previousPosition.Y;
                // The reference point advances even if the bounds checks below reject this step,
                // so a rejected delta is dropped and not carried into the next move.
                this.previousPosition = position;

                // The existing transform comes first and the new translation is appended. The
                // result is then flattened into one MatrixTransform, so groups do not nest on
                // every move. An offset of (100,50) plus a delta of (5,-3) gives (105,47).
                var transform  = this.element.RenderTransform;
                var transforms = new TransformGroup();
                var translate  = new TranslateTransform { X = offsetX, Y = offsetY };

                if (transform != null)
                {
                    transforms.Children.Add(transform);
                }

                transforms.Children.Add(translate);

                var matrix = new MatrixTransform { Matrix = transforms.Value };

                // The horizontal offset must stay between -width/2 and containerWidth-width/2.
                // With width 400 and a container of 1000, that is -200 to 800, so at most half the
                // element leaves either side.
                if (matrix.Matrix.OffsetX < -this.element.ActualWidth / 2.0 ||
                    matrix.Matrix.OffsetX > MainWindow.ChildWindowContainer.ActualWidth - this.element.ActualWidth + this.element.ActualWidth / 2.0)
                {
                    return;
                }

                if (matrix.Matrix.OffsetY < -this.element.ActualHeight / 2.0 ||
                    matrix.Matrix.OffsetY > MainWindow.ChildWindowContainer.ActualHeight - this.element.ActualHeight + this.element.ActualHeight / 2.0)
                {
                    return;
                }

                // Pointer positions left of or above the main window's origin leave the transform
                // unchanged.
                if (position.X >= 0.0 && position.Y >= 0.0)
                {
                    this.element.RenderTransform = matrix;
                }
            }
        }
    }
}
