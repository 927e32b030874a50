/*
 * Base WPF control for tiles sized in whole cells. A double click switches a tile between a
 * cell-sized minimized state and filling its parent Panel. The constructor sets the minimized size
 * from the cell count and wires the double click to Maximize or Minimize. Both methods expect the
 * gadget to sit directly in a Panel. They resize it, collapse or restore every sibling Gadget,
 * swap Template with MaximizedTemplate or the stored minimizedTemplate, and ask the Panel to
 * arrange again. IsMaximized records the state, guards both methods against repeated calls, and
 * reports changes through PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Gadgets
{
    public abstract class Gadget : Control, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised through RaisePropertyChanged; within this class only when IsMaximized actually
        /// changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Öffentliche Felder

        /// <summary>
        /// A dependency property so MaximizedTemplate can be set from XAML or a style; it is
        /// registered without metadata, so its default is null.
        /// </summary>
        public static readonly DependencyProperty MaximizedTemplateProperty =
            DependencyProperty.Register("MaximizedTemplate", typeof(ControlTemplate), typeof(Gadget));

        #endregion Öffentliche Felder

        #region Private-Felder

        /// <summary>
        /// Minimized width is cells * 128 plus 8 for each gap between cells, so one cell gives 128
        /// and two give 2*128 + 8 = 264; the height is always 128.
        /// </summary>
        private const int CellSize = 128;
        private readonly int cells;
        private bool isMaximized;

        /// <summary>
        /// A copy of the minimized template to be restored.
        /// </summary>
        /// <remarks> Must be created at runtime because setting the Template in XAML before the MaximizedTemplate gets assigned causes an exception. </remarks>
        private ControlTemplate minimizedTemplate;

        #endregion Private-Felder

        #region Öffentliche Konstruktoren

        protected Gadget(int cells)
        {
            Release.Validate<ArgumentOutOfRangeException>(cells > 0);

            this.cells = cells;

            // Each double click flips the state, because the handler picks Maximize or Minimize
            // from the current IsMaximized value.
            MouseDoubleClick += (s, a) =>
                {
                    if (IsMaximized)
                    {
                        Minimize();
                    }
                    else
                    {
                        Maximize();
                    }
                    // The event stays marked unhandled after the toggle, so later listeners still
                    // see it.
                    a.Handled = false;
                };

            // Format slider
            Width = this.cells * CellSize + (this.cells - 1) * 8; // Use actual margins
            Height = CellSize;
            IsHitTestVisible = true;
            Background = Brushes.LightSteelBlue;
        }

        #endregion Öffentliche Konstruktoren

        #region Öffentliche Eigenschaften

        /// <summary>
        /// Gets or sets the template for a maximized Gadget.
        /// </summary>
        public ControlTemplate MaximizedTemplate
        {
            get { return (ControlTemplate)GetValue(MaximizedTemplateProperty); }
            set { SetValue(MaximizedTemplateProperty, value); }
        }

        public bool IsMaximized
        {
            get { return isMaximized; }
            // Only Maximize and Minimize change the state, and the equality check keeps
            // PropertyChanged from firing when the value does not change.
            private set
            {
                if (isMaximized != value)
                {
                    isMaximized = value;
                    RaisePropertyChanged("IsMaximized");
                }
            }
        }

        #endregion Öffentliche Eigenschaften

        #region Öffentliche Methoden

        public void Minimize()
        {
            if (IsMaximized)
            {
                // Set first, so listeners are notified before the size, the siblings and the
                // template change.
                IsMaximized = false;

                // Size
                Width = cells * CellSize + (cells - 1) * 8;
                Height = CellSize;

                // Show other sliders
                Release.Require(Parent is Panel);
                Panel parent = (Panel)Parent;

                // Only siblings that are Gadgets are made visible again; other children of the
                // Panel are left as they are.
                foreach (Gadget gadget in parent.Children.Cast<UIElement>().Where(child => child is Gadget && child != this))
                {
                    gadget.Visibility = Visibility.Visible;
                }

                // Change template
                Template = minimizedTemplate;

                // Update layout
                parent.InvalidateArrange();
            }
        }

        public void Maximize()
        {
            // Repeated calls do nothing, so minimizedTemplate keeps the template from the first
            // maximize and is never overwritten with MaximizedTemplate.
            if (!IsMaximized)
            {
                IsMaximized = true;

                // Expand slider
                Release.Require(Parent is Panel);
                Panel parent = (Panel)Parent;

                // Takes the Panel's rendered size at the moment of the call; the fixed Width and
                // Height do not follow later resizes of the Panel.
                Width = parent.ActualWidth;
                Height = parent.ActualHeight;
                
                // Hide other sliders
                foreach (Gadget gadget in parent.Children.Cast<UIElement>().Where(child => child is Gadget && child != this))
                {
                    // Collapsed rather than Hidden, so the siblings take no layout space and this
                    // gadget can fill the whole Panel.
                    gadget.Visibility = Visibility.Collapsed;
                }

                // Change template
                minimizedTemplate = Template;
                // The current template is saved just before this swap; reversing the two steps
                // would store MaximizedTemplate, and Minimize could not restore the original look.
                Template = MaximizedTemplate;

                // Update layout
                parent.InvalidateArrange();
            }
        }

        #endregion Öffentliche Methoden

        #region Private Methoden

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot leave a null to invoke.
            PropertyChangedEventHandler temp = PropertyChanged;

            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Private Methoden
    }
}
