/*
 * Abstract base for the crosswise view models. It wraps one model object and exposes its Id. It
 * also holds two UI-only flags, IsSelected and HasChanged, which are not written back to the
 * model. An explicit conversion hands the wrapped model back to code that needs the model type.
 */
using System;
using System.ComponentModel;
using Jalbebex.Ttg.Crosswise.Models;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Crosswise.ViewModels
{
    public abstract class CrossEntityViewModel : ViewModelBase
    {
        /// <summary>
        /// This is the same instance that the derived classes keep in their own typed model fields.
        /// </summary>
        private readonly CrossEntity model;

        #region Constructors

        protected CrossEntityViewModel(CrossEntity model)
        {
            this.model = model;
        }

        #endregion Constructors

        #region Properties

        [Browsable(false)]
        public Guid? Id
        {
            get => this.model.Id;
        }

        #endregion Properties

        #region State

        /// <summary>
        /// This is set by the editor view on click. Only one entity is meant to have it at a time.
        /// </summary>
        private bool isSelected;
        [Browsable(false)]
        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    RaisePropertyChanged(nameof(this.IsSelected));
                }
            }
        }

        /// <summary>
        /// Subclass setters set this to true. Nothing here resets it to false.
        /// </summary>
        private bool hasChanged;
        [Browsable(false)]
        public bool HasChanged
        {
            get => this.hasChanged;
            set
            {
                if (this.hasChanged != value)
                {
                    this.hasChanged = value;
                    RaisePropertyChanged(nameof(this.HasChanged));
                }
            }
        }

        #endregion State

        #region Conversion operators

        /// <summary>
        /// A null view model yields null instead of throwing.
        /// </summary>
        public static explicit operator CrossEntity(CrossEntityViewModel viewModel)
        {
            return viewModel?.model;
        }

        #endregion Conversion operators
    }
}
