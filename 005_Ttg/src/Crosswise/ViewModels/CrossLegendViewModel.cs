/*
 * Exposes one CrossLegend for editing, for example in a property grid. Each property reads from
 * the wrapped model and writes back to it. Each setter skips assignments that change nothing;
 * otherwise it stores the value, sets HasChanged and raises PropertyChanged. Deleting goes through
 * the ICrossParentViewModel set as Parent, which removes the legend from its container.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Windows.Input;
using System.Windows.Media;
using Jalbebex.Ttg.Crosswise.Models;

namespace Jalbebex.Ttg.Crosswise.ViewModels
{
    public class CrossLegendViewModel : CrossEntityViewModel, ICrossChildViewModel
    {
		#region Attributes
		/// <summary>
		/// The same instance the caller passed in, so edits here are visible to anyone holding the
		/// model.
		/// </summary>
		private readonly CrossLegend model;
		#endregion

		#region Constructor
		public CrossLegendViewModel(CrossLegend model) : base(model)
        {
			this.model = model;
        }
        #endregion

		#region Properties
		/// <summary>
		/// Browsable(false) hides the text from a property grid, while the style properties below
		/// appear there under their display names.
		/// </summary>
		[Browsable(false)]
		public String Text
		{
			get { return this.model.Text; }
			set
			{
				// The equality check means that re-assigning the same text neither marks the
				// legend as changed nor raises an event.
				if (this.model.Text != value)
				{
					this.model.Text = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("Text");
				}
			}
		}

		[DisplayName("Textfarbe")]
		[DefaultValue(null)]
		public Color? Foreground
		{
			get { return this.model.Foreground; }
			set
			{
				if (this.model.Foreground != value)
				{
					this.model.Foreground = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("Foreground");
				}
			}
		}

		[DisplayName("Hintergrundfarbe")]
		[DefaultValue(null)]
		public Color? Background
		{
			get { return this.model.Background; }
			set
			{
				if (this.model.Background != value)
				{
					this.model.Background = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("Background");
				}
			}
		}

		[DisplayName("Schriftart")]
		[DefaultValue(null)]
		public FontFamily FontFamily
		{
			get { return this.model.FontFamily; }
			set
			{
				// FontFamily is a reference type, so object.Equals is used; it treats two nulls as
				// equal and handles a null on either side.
				if (!object.Equals(this.model.FontFamily, value))
				{
					this.model.FontFamily = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("FontFamily");
				}
			}
		}

		[DisplayName("Schriftgröße")]
		[DefaultValue(null)]
		public Int32? FontSize
		{
			get { return this.model.FontSize; }
			set
			{
				// Nullable comparison: null and 12 differ, and two nulls are equal, so clearing a
				// size that is already cleared does nothing.
				if (this.model.FontSize != value)
				{
					this.model.FontSize = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("FontSize");
				}
			}
		}

		[DisplayName("Fett")]
		[Category("Schriftstil")]
		[DefaultValue(null)]
		public Boolean? IsFontStyleBold
		{
			get { return this.model.IsFontStyleBold; }
			set
			{
				if (this.model.IsFontStyleBold != value)
				{
					this.model.IsFontStyleBold = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("IsFontStyleBold");
				}
			}
		}

		[DisplayName("Kursiv")]
		[Category("Schriftstil")]
		[DefaultValue(null)]
		public Boolean? IsFontStyleItalic
		{
			get { return this.model.IsFontStyleItalic; }
			set
			{
				if (this.model.IsFontStyleItalic != value)
				{
					this.model.IsFontStyleItalic = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("IsFontStyleItalic");
				}
			}
		}

		[DisplayName("Unterstrichen")]
		[Category("Schriftstil")]
		[DefaultValue(null)]
		public Boolean? IsFontStyleUnderline
		{
			get { return this.model.IsFontStyleUnderline; }
			set
			{
				if (this.model.IsFontStyleUnderline != value)
				{
					this.model.IsFontStyleUnderline = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("IsFontStyleUnderline");
				}
			}
		}

		[DisplayName("Text rotieren")]
		[DefaultValue(null)]
		public Boolean? IsRotated
		{
			get { return this.model.IsRotated; }
			set
			{
				if (this.model.IsRotated != value)
				{
					this.model.IsRotated = value;
					this.HasChanged = true;
					this.RaisePropertyChanged("IsRotated");
				}
			}
		}
		#endregion

		#region Commands
		/// <summary>
		/// Runs the explicit ICrossChildViewModel.Delete, which does nothing while no parent is
		/// set.
		/// </summary>
		[Browsable(false)]
		public ICommand DeleteSelfCommand
        {
            get { return this.CreateOrGetCommand(p => ((ICrossChildViewModel)this).Delete()); }
        }
		#endregion

		#region Functions
		/// <summary>
		/// Returns the wrapped model itself, not a copy; a null view model converts to null.
		/// </summary>
		public static explicit operator CrossLegend(CrossLegendViewModel viewModel)
        {
            if (viewModel == null)
            {
                return null;
            }

            return viewModel.model;
        }
        #endregion

        #region ICrossChildViewModel Members
        /// <summary>
        /// Null until a parent view model assigns itself, so a legend that has not been attached
        /// cannot delete itself.
        /// </summary>
        ICrossParentViewModel ICrossChildViewModel.Parent { get; set; }

        /// <summary>
        /// The parent's DeleteEntity result is ignored, so a legend the parent does not hold is
        /// removed silently or not at all.
        /// </summary>
        void ICrossChildViewModel.Delete()
        {
            var parent = ((ICrossChildViewModel)this).Parent;

            if (parent != null)
            {
                parent.DeleteEntity(this);
            }
        }
        #endregion
    }
}
