/*
 * Lays out Gadget children in rows that wrap at the available width, with MarginSize around and
 * between them, and lets the user reorder them by dragging one gadget onto another. The preview
 * mouse handlers share the drag fields in order: a press records the gadget under the pointer and
 * its position, a move beyond the system drag distance with the left button held starts the drag,
 * and the release moves the dragged gadget to the target's index. A gadget with IsMaximized set is
 * arranged alone.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Jalbebex.Ttg.Engine.Gadgets
{
    public sealed class GadgetContainer : Panel
    {
        #region Felder

        /// <summary>
        /// Gap before the first gadget of a row, after each gadget, and above and below each row.
        /// </summary>
        public const int MarginSize = 8;

        #endregion

        /// <summary>
        /// Root-relative press position that later moves are compared with.
        /// </summary>
        private Point dragPoint;
        /// <summary>
        /// Gadget under the pointer at the last press, or null.
        /// </summary>
        private Gadget dragGadget;
        private bool isDragging;
        private Cursor previousCursor;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="GadgetContainer"/> Klasse.
        /// </summary>
        public GadgetContainer()
        {
            AllowDrop = true;
            PreviewMouseDown += (s, a) =>
                                {
                                    // DirectlyOver is usually a part inside a gadget, so the
                                    // ancestor walk finds the owning gadget; dragGadget is cleared
                                    // first so an earlier gadget is never reused.
                                    var current = Mouse.DirectlyOver;
                                    dragGadget = null;
                                    if (current is DependencyObject)
                                    {
                                        current = FindAnchestor<Gadget>((DependencyObject)current);
                                        if (current != null)
                                        {
                                            dragPoint = a.GetPosition(null);
                                            dragGadget = (Gadget)current;
                                        }
                                    }
                                };
            PreviewMouseMove += (s, a) =>
                                {
                                    if (isDragging)
                                    {
                                        var current = Mouse.DirectlyOver;
                                        if (current is DependencyObject)
                                        {
                                            current = FindAnchestor<Gadget>((DependencyObject)current);
                                            // The cursor shows whether the pointer is over a
                                            // gadget, the only valid drop target.
                                            if (current == null)
                                                Cursor = Cursors.No;
                                            else
                                                Cursor = Cursors.ScrollAll;
                                        }
                                    }
                                    else
                                    {
                                        var currentPoint = a.GetPosition(null);
                                        var diff = dragPoint - currentPoint;
                                        // Either axis must exceed the system minimum; with a
                                        // minimum of 4, a move of 5 in X starts a drag, while 3 in
                                        // both axes does not.
                                        if (a.LeftButton == MouseButtonState.Pressed)
                                            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                                                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                                            {
                                                previousCursor = Cursor;
                                                Cursor = Cursors.ScrollAll;
                                                isDragging = true;
                                            }
                                    }
                                };
            PreviewMouseUp += (s, a) =>
                              {
                                  if (isDragging)
                                  {
                                      var current = Mouse.DirectlyOver;
                                      if (current is DependencyObject)
                                      {
                                          current = FindAnchestor<Gadget>((DependencyObject)current);
                                          if (current != null)
                                          {
                                              var dragIndex = Children.IndexOf(dragGadget);
                                              var dropIndex = Children.IndexOf((Gadget)current);

                                              // Both must be children of this panel; otherwise the
                                              // order stays as it is.
                                              if (dragIndex >= 0 && dropIndex >= 0)
                                              {
                                                  // With [A, B, C], dragging A onto C gives [B, C, A],
                                                  // and dragging C onto A gives [C, A, B].
                                                  Children.RemoveAt(dragIndex);
                                                  Children.Insert(dropIndex, dragGadget);
                                              }
                                          }
                                      }

                                      // Reset on every release that ended a drag, whether or not a
                                      // reorder happened.
                                      Cursor = previousCursor;
                                      isDragging = false;
                                  }
                              };
        }

        /// <summary>
        /// Uses each gadget's Width and Height; the first fitting gadget adds the first row's
        /// height, and each wrap adds the height of the new row's first gadget. With 300 available
        /// and three 100x50 gadgets, the row width goes 116, 224, then wraps to 116, giving 224 by
        /// 58+58+8 = 124.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var size = new Size(0, 0);
            var first = true;
            var width = (double)MarginSize;

            foreach (var child in Children)
                if (child is Gadget)
                {
                    var gadget = (Gadget)child;
                    if (width + gadget.Width + MarginSize <= availableSize.Width)
                    {
                        if (first)
                        {
                            first = false;
                            size.Height += gadget.Height + MarginSize;
                        }

                        width += gadget.Width + MarginSize;
                        size.Width = Math.Max(size.Width, width);
                    }
                    else
                    {
                        width = MarginSize + gadget.Width + MarginSize;
                        size.Height += gadget.Height + MarginSize;
                        size.Width = Math.Max(size.Width, width);
                        first = false;
                    }
                }

            // Bottom margin; with no gadgets the size is 0 by 8.
            size.Height += MarginSize;
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var left = (double)MarginSize;
            var top = (double)MarginSize;

            // A maximized gadget is placed alone at the origin at its own size; no other child is
            // arranged in that pass.
            var gadget = (Gadget)Children.Cast<UIElement>().FirstOrDefault(child => child is Gadget && ((Gadget)child).IsMaximized);
            if (gadget != null)
                gadget.Arrange(new Rect(0, 0, gadget.Width, gadget.Height));
            else
                foreach (var child in Children)
                    if (child is Gadget)
                    {
                        gadget = (Gadget)child;
                        // Same wrap test as MeasureOverride: in the 300-wide example the third
                        // gadget moves to left 8, top 8+50+8 = 66.
                        if (left + gadget.Width + MarginSize > finalSize.Width)
                        {
                            left = MarginSize;
                            top += gadget.Height + MarginSize;
                        }

                        gadget.Arrange(new Rect(left, top, gadget.Width, gadget.Height));
                        left += gadget.Width + MarginSize;
                    }

            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Fills the whole area white, so the margins between gadgets show white.
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(0, 0, ActualWidth, ActualHeight));
        }

        /// <summary>
        /// Checks the element itself first, then each visual parent, and returns null once past the
        /// root.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                    return (T)current;
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }
    }
}
