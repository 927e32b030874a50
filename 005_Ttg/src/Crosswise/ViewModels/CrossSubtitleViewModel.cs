/*
 * Owns the sentences and legend entries of one subtitle, keeping two lists in step. One is the
 * model's own lists and the other is the view-model collections bound by the UI. The AddNew
 * methods create a model with a fresh Guid, append it to both lists and set the child's Parent to
 * this subtitle. Children later call back into DeleteEntity to remove themselves from both. Text
 * and styling setters write through to the model and set HasChanged, and so does every structural
 * change. The subtitle is itself a child, so it can also be deleted from its own parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;
using Jalbebex.Ttg.Crosswise.Models;

namespace Jalbebex.Ttg.Crosswise.ViewModels
{
    /// <summary>
    /// A subtitle with sentences and legend entries
    /// </summary>
    public class CrossSubtitleViewModel : CrossEntityViewModel, ICrossParentViewModel, ICrossChildViewModel
    {
        /// <summary>
        /// This is a typed reference to the model also held by the base.
        /// </summary>
        private readonly CrossSubtitle model;
        /// <summary>
        /// These are the mutable backing collections. Outside code sees only the read-only
        /// wrappers, so all changes go through the add and delete methods here.
        /// </summary>
        private readonly ObservableCollection<CrossSentenceViewModel> sentences;
        private readonly ObservableCollection<CrossLegendViewModel> legend;

        public CrossSubtitleViewModel(CrossSubtitle model) : base(model)
        {
            this.model = model;
            this.sentences = new ObservableCollection<CrossSentenceViewModel>();
            // The read-only wrapper reflects later changes to the backing collection, so it is
            // built once and never replaced.
            this.Sentences = new ReadOnlyObservableCollection<CrossSentenceViewModel>(this.sentences);
            this.legend = new ObservableCollection<CrossLegendViewModel>();
            this.Legend = new ReadOnlyObservableCollection<CrossLegendViewModel>(this.legend);
        }

        #region Properties

        /// <summary>
        /// Text
        /// </summary>
        [Browsable(false)]
        public string Text
        {
            get => this.model.Text;
            // Each setter below writes to the model, sets HasChanged and raises its notification,
            // only when the value actually differs.
            set
            {
                if (this.model.Text != value)
                {
                    this.model.Text = value;
                    HasChanged = true;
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
            get => this.model.Foreground;
            set
            {
                if (this.model.Foreground != value)
                {
                    this.model.Foreground = value;
                    HasChanged = true;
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
                    HasChanged = true;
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
                    HasChanged = true;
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
                if (!Equals(this.model.FontFamily, value))
                {
                    this.model.FontFamily = value;
                    HasChanged = true;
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
                if (this.model.FontSize != value)
                {
                    this.model.FontSize = value;
                    HasChanged = true;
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
                    HasChanged = true;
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
                    HasChanged = true;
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
                    HasChanged = true;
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
            get => this.model.MarginBottom;
            set
            {
                if (this.model.MarginBottom != value)
                {
                    this.model.MarginBottom = value;
                    HasChanged = true;
                    RaisePropertyChanged(nameof(this.MarginBottom));
                }
            }
        }

        #endregion Properties

        #region State

        [Browsable(false)]
        public ReadOnlyObservableCollection<CrossSentenceViewModel> Sentences { get; }

        [Browsable(false)]
        public ReadOnlyObservableCollection<CrossLegendViewModel> Legend { get; }

        /// <summary>
        /// Adds only the view model. Unlike AddNewSentence it does not touch model.Sentences.
        /// Nothing stops the same view model from being added twice.
        /// </summary>
        public void AddSentence(CrossSentenceViewModel sentence)
        {
            this.sentences.Add(sentence);
            // This class implements ICrossChildViewModel, so the pattern always matches here. It
            // links the child back for later self-deletion.
            if (sentence is ICrossChildViewModel child) { child.Parent = this; }
            HasChanged = true;
        }

        public void AddLegend(CrossLegendViewModel legend)
        {
            this.legend.Add(legend);
            if (legend is ICrossChildViewModel child) { child.Parent = this; }
            HasChanged = true;
        }

        /// <summary>
        /// Builds a new model and view model pair. The model goes into model.Sentences and the view
        /// model into the bound collection, so both lists grow by one entry together.
        /// </summary>
        public CrossSentenceViewModel AddNewSentence()
        {
            var newSentence = new CrossSentence
            {
                Id = Guid.NewGuid()
            };
            var newSentenceViewModel = new CrossSentenceViewModel(newSentence);
            // The model is appended before the view model, so handlers of the collection change
            // already find the sentence in the model.
            this.model.Sentences.Add(newSentence);
            this.sentences.Add(newSentenceViewModel);
            if (newSentenceViewModel is ICrossChildViewModel child) { child.Parent = this; }
            HasChanged = true;
            return newSentenceViewModel;
        }

        public CrossLegendViewModel AddNewLegend()
        {
            var newLegend = new CrossLegend
            {
                Id = Guid.NewGuid()
            };
            var newLegendViewModel = new CrossLegendViewModel(newLegend);
            this.model.Legend.Add(newLegend);
            this.legend.Add(newLegendViewModel);
            if (newLegendViewModel is ICrossChildViewModel child) { child.Parent = this; }
            HasChanged = true;
            return newLegendViewModel;
        }

        #endregion State

        #region Commands

        /// <summary>
        /// The method group binds to the private overload that takes the command parameter. That
        /// overload discards both the parameter and the new view model.
        /// </summary>
        [Browsable(false)]
        public ICommand AddNewSentenceCommand => this.CreateOrGetCommand(AddNewSentence);

        [Browsable(false)]
        public ICommand AddNewLegendCommand => this.CreateOrGetCommand(AddNewLegend);

        [Browsable(false)]
        public ICommand DeleteSelfCommand => this.CreateOrGetCommand(p => ((ICrossChildViewModel)this).Delete());

        #endregion Commands

        #region Command implementation

        /// <summary>
        /// This adapts the parameterless method to the command's parameter signature.
        /// </summary>
        private void AddNewSentence(object parameter)
        {
            AddNewSentence();
        }

        private void AddNewLegend(object parameter)
        {
            AddNewLegend();
        }

        #endregion Command implementation

        #region Conversion operators

        /// <summary>
        /// A null view model yields null.
        /// </summary>
        public static explicit operator CrossSubtitle(CrossSubtitleViewModel viewModel)
        {
            return viewModel?.model;
        }

        #endregion Conversion operators

        #region CrossChildViewModel

        ICrossParentViewModel ICrossChildViewModel.Parent { get; set; }

        void ICrossChildViewModel.Delete()
        {
            ICrossChildViewModel self = this;
            self.Parent?.DeleteEntity(this);
        }

        /// <summary>
        /// The legend and sentence branches each remove the model first and then the view model.
        /// The result reflects only the view-collection removal. An unmatched type returns false,
        /// but HasChanged is still set.
        /// </summary>
        bool ICrossParentViewModel.DeleteEntity(CrossEntityViewModel childViewModel)
        {
            var isSuccessful = false;

            if (childViewModel is CrossLegendViewModel child0)
            {
                // The explicit conversion supplies the wrapped model object to remove from the
                // model list.
                this.model.Legend.Remove((CrossLegend)child0);
                isSuccessful = this.legend.Remove(child0);
            }

            if (childViewModel is CrossSentenceViewModel child1)
            {
                this.model.Sentences.Remove((CrossSentence)child1);
                // Remove drops the first matching entry only, so a view model added twice would
                // leave one copy behind.
                isSuccessful = this.sentences.Remove(child1);
            }

            // This is set even when nothing was removed.
            HasChanged = true;
            return isSuccessful;
        }

        #endregion CrossChildViewModel
    }
}
