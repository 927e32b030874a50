/*
 * Property-grid facing view model for a single crosswise text box. Every styling setter compares
 * the new value with the model, writes it straight into the wrapped CrossText when it differs, and
 * raises a notification for that property. These setters leave HasChanged untouched. The text box
 * acts only as a child: it gets a Parent from outside and deletes itself through that parent.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;
using Jalbebex.Ttg.Crosswise.Models;

namespace Jalbebex.Ttg.Crosswise.ViewModels
{
    /// <summary>
    /// A text box
    /// </summary>
    public class CrossTextViewModel : CrossEntityViewModel, ICrossChildViewModel
    {
        /// <summary>
        /// This is a typed reference to the same model instance passed to the base constructor.
        /// </summary>
        private readonly CrossText model;

        public CrossTextViewModel(CrossText model) : base(model)
        {
            this.model = model;
        }

        #region Properties

        /// <summary>
        /// Text
        /// </summary>
        [Browsable(false)]
        public string Text
        {
            get => this.model.Text;
            // This is the pattern for every setter here. An unchanged value raises nothing.
            // Otherwise the model is updated and a notification is raised for that property alone.
            set
            {
                if (this.model.Text != value)
                {
                    this.model.Text = value;
                    RaisePropertyChanged(nameof(this.Text));
                }
            }
        }

        /// <summary>
        /// Text foreground color
        /// </summary>
        [DisplayName("Textfarbe")]
        [DefaultValue(null)]
        public System.Windows.Media.Color? Foreground
        {
            // Null means no colour is set. DefaultValue(null) lets a property grid show null as
            // the default.
            get => this.model.Foreground;
            set
            {
                if (this.model.Foreground != value)
                {
                    this.model.Foreground = value;
                    RaisePropertyChanged(nameof(this.Foreground));
                }
            }
        }

        /// <summary>
        /// Text background color
        /// </summary>
        [DisplayName("Hintergrundfarbe")]
        [DefaultValue(null)]
        public System.Windows.Media.Color? Background
        {
            get => this.model.Background;
            set
            {
                if (this.model.Background != value)
                {
                    this.model.Background = value;
                    RaisePropertyChanged(nameof(this.Background));
                }
            }
        }

        /// <summary>
        /// Text alignment
        /// </summary>
        [DisplayName("Textausrichtung")]
        [DefaultValue(null)]
        public ContentAlignment? ContentAlignment
        {
            get => this.model.ContentAlignment;
            set
            {
                if (this.model.ContentAlignment != value)
                {
                    this.model.ContentAlignment = value;
                    RaisePropertyChanged(nameof(this.ContentAlignment));
                }
            }
        }

        /// <summary>
        /// Font family
        /// </summary>
        [DisplayName("Schriftart")]
        [DefaultValue(null)]
        public System.Windows.Media.FontFamily FontFamily
        {
            get => this.model.FontFamily;
            set
            {
                // The static Equals copes with a null on either side, which the reference type
                // needs.
                if (!Equals(this.model.FontFamily, value))
                {
                    this.model.FontFamily = value;
                    RaisePropertyChanged(nameof(this.FontFamily));
                }
            }
        }

        /// <summary>
        /// Font size [pt]
        /// </summary>
        [DisplayName("Schriftgröße")]
        [DefaultValue(null)]
        public int? FontSize
        {
            get => this.model.FontSize;
            set
            {
                // Lifted int? comparison: going from 10 to null counts as a change and stores
                // null, while going from null to null does nothing.
                if (this.model.FontSize != value)
                {
                    this.model.FontSize = value;
                    RaisePropertyChanged(nameof(this.FontSize));
                }
            }
        }

        /// <summary>
        /// Text bold
        /// </summary>
        [DisplayName("Fett")]
        [Category("Schriftstil")]
        [DefaultValue(null)]
        public bool? IsFontStyleBold
        {
            get => this.model.IsFontStyleBold;
            set
            {
                if (this.model.IsFontStyleBold != value)
                {
                    this.model.IsFontStyleBold = value;
                    RaisePropertyChanged(nameof(this.IsFontStyleBold));
                }
            }
        }

        /// <summary>
        /// Text italic
        /// </summary>
        [DisplayName("Kursiv")]
        [Category("Schriftstil")]
        [DefaultValue(null)]
        public bool? IsFontStyleItalic
        {
            get => this.model.IsFontStyleItalic;
            set
            {
                if (this.model.IsFontStyleItalic != value)
                {
                    this.model.IsFontStyleItalic = value;
                    RaisePropertyChanged(nameof(this.IsFontStyleItalic));
                }
            }
        }

        /// <summary>
        /// Text underlined
        /// </summary>
        [DisplayName("Unterstrichen")]
        [Category("Schriftstil")]
        [DefaultValue(null)]
        public bool? IsFontStyleUnderline
        {
            get => this.model.IsFontStyleUnderline;
            set
            {
                if (this.model.IsFontStyleUnderline != value)
                {
                    this.model.IsFontStyleUnderline = value;
                    RaisePropertyChanged(nameof(this.IsFontStyleUnderline));
                }
            }
        }

        /// <summary>
        /// Additional vertical space after
        /// </summary>
        [DisplayName("Abstand unten")]
        [DefaultValue(null)]
        public int? MarginBottom
        {
            // Null leaves the spacing unset. Any int value, including a negative one, is stored as
            // given.
            get => this.model.MarginBottom;
            set
            {
                if (this.model.MarginBottom != value)
                {
                    this.model.MarginBottom = value;
                    RaisePropertyChanged(nameof(this.MarginBottom));
                }
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// The cast is required because Delete is an explicit interface member. The parameter is
        /// ignored.
        /// </summary>
        [Browsable(false)]
        public ICommand DeleteSelfCommand => this.CreateOrGetCommand(p => ((ICrossChildViewModel)this).Delete());

        #endregion Commands

        #region Conversion operators

        /// <summary>
        /// A null view model yields null.
        /// </summary>
        public static explicit operator CrossText(CrossTextViewModel viewModel)
        {
            return viewModel?.model;
        }

        #endregion Conversion operators

        #region CrossChildViewModel

        /// <summary>
        /// This is assigned by code outside this class. While it is null, deletion does nothing.
        /// </summary>
        ICrossParentViewModel ICrossChildViewModel.Parent { get; set; }

        void ICrossChildViewModel.Delete()
        {
            ICrossChildViewModel self = this;
            // The parent decides how removal works. The success flag it returns is not used here.
            self.Parent?.DeleteEntity(this);
        }

        #endregion CrossChildViewModel
    }
}
