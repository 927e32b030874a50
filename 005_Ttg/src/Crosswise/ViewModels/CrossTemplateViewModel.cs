/*
 * Edits one template stored at a file path. It wraps the CrossTemplate model and keeps a list of
 * child view models, exposed read-only as Entities. The add commands create a new model with a
 * fresh Guid and pass it to AddNewEntity, which puts it into both the model and the view list and
 * sets its Parent. AddEntity fills only the view list. Children delete themselves through
 * DeleteEntity, which removes them from both lists. Save writes the model to templatePath
 * asynchronously and then clears every HasChanged flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Jalbebex.Ttg.Crosswise.Models;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.Crosswise.ViewModels
{
    public class CrossTemplateViewModel : CrossEntityViewModel, ICrossParentViewModel
    {
		#region Attributes
		private readonly CrossTemplate model;
        /// <summary>
        /// Private, mutable counterpart of Entities. Only the add and delete methods change it, and
        /// each of them (except AddEntity) also changes model.Entities in step with it.
        /// </summary>
        private readonly ObservableCollection<CrossEntityViewModel> entities;

        /// <summary>
        /// The path is both the save target and the source of the display name, and it cannot
        /// change after construction.
        /// </summary>
        private readonly String templatePath;
        private String text;
        #endregion

        #region Constructor
        public CrossTemplateViewModel(CrossTemplate model, String templatePath) : base(model)
        {
            this.model = model;
            this.entities = new ObservableCollection<CrossEntityViewModel>();

            this.Entities = new ReadOnlyObservableCollection<CrossEntityViewModel>(entities);

            this.templatePath = templatePath;
            // A path ending in Report.xml gives the name Report.
            this.text = Path.GetFileNameWithoutExtension(this.templatePath);
        }
        #endregion

        #region Properties
        [Browsable(false)]
        public String Text
        {
            get
            {
                return this.text;
            }
            // Renaming changes only this field: it sets no HasChanged flag, leaves the model
            // alone, and Save still writes to templatePath.
            set
            {
                if (this.text != value)
                {
                    this.text = value;
                    this.RaisePropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// DefaultValue(200) only tells a property grid what counts as the default; the model value
        /// is whatever was loaded, or 0 for a new template.
        /// </summary>
        [DisplayName("Links")]
        [Category("Seitenränder")]
        [DefaultValue(200)]
        public Int32 LeftMargin
        {
            get { return this.model.LeftMargin; }
            set
            {
                if (this.model.LeftMargin != value)
                {
                    this.model.LeftMargin = value;
                    this.HasChanged = true;
                    this.RaisePropertyChanged("LeftMargin");
                }
            }
        }

        [DisplayName("Oben")]
        [Category("Seitenränder")]
        [DefaultValue(100)]
        public Int32 TopMargin
        {
            get { return this.model.TopMargin; }
            set
            {
                if (this.model.TopMargin != value)
                {
                    this.model.TopMargin = value;
                    this.HasChanged = true;
                    this.RaisePropertyChanged("TopMargin");
                }
            }
        }

        [DisplayName("Rechts")]
        [Category("Seitenränder")]
        [DefaultValue(100)]
        public Int32 RightMargin
        {
            get { return this.model.RightMargin; }
            set
            {
                if (this.model.RightMargin != value)
                {
                    this.model.RightMargin = value;
                    this.HasChanged = true;
                    this.RaisePropertyChanged("RightMargin");
                }
            }
        }

        [DisplayName("Unten")]
        [Category("Seitenränder")]
        [DefaultValue(100)]
        public Int32 BottomMargin
        {
            get { return this.model.BottomMargin; }
            set
            {
                if (this.model.BottomMargin != value)
                {
                    this.model.BottomMargin = value;
                    this.HasChanged = true;
                    this.RaisePropertyChanged("BottomMargin");
                }
            }
        }

        /// <summary>
        /// A read-only wrapper over entities, so bindings see every add and remove while outside
        /// code cannot change the list directly.
        /// </summary>
        [Browsable(false)]
        public ReadOnlyObservableCollection<CrossEntityViewModel> Entities
        {
            get;
        }
        #endregion

        #region Commands
        [Browsable(false)]
        public ICommand SaveCommand
        {
            get { return CreateOrGetCommand(Save); }
        }

        [Browsable(false)]
        public ICommand AddTitleCommand
        {
            get { return CreateOrGetCommand(AddNewTitle); }
        }

        [Browsable(false)]
        public ICommand AddSubtitleCommand
        {
            get { return CreateOrGetCommand(AddNewSubtitle); }
        }

        [Browsable(false)]
        public ICommand AddTextCommand
        {
            get { return CreateOrGetCommand(AddNewText); }
        }

        [Browsable(false)]
        public ICommand EditStyleCommand
        {
            get { return CreateOrGetCommand(EditStyle); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The public add methods go through AddNewEntity, so they also put the entity's model into
        /// the template.
        /// </summary>
        public void AddTitle(CrossTitleViewModel viewModel)
        {
            AddNewEntity(viewModel);
        }

        public void AddSubtitle(CrossSubtitleViewModel viewModel)
        {
            AddNewEntity(viewModel);
        }

        public void AddText(CrossTextViewModel viewModel)
        {
            AddNewEntity(viewModel);
        }

        /// <summary>
        /// Gives the new title a fresh Guid. AddNewEntity has already set HasChanged by this point.
        /// </summary>
        private void AddNewTitle(object parameter)
        {
            var entity = new CrossTitleViewModel(new CrossTitle { Id = Guid.NewGuid() });
            AddTitle(entity);

            this.HasChanged = true;
        }

        private void AddNewSubtitle(object parameter)
        {
            var entity = new CrossSubtitleViewModel(new CrossSubtitle { Id = Guid.NewGuid() });
            AddSubtitle(entity);

            this.HasChanged = true;
        }

        private void AddNewText(object parameter)
        {
            var entity = new CrossTextViewModel(new CrossText { Id = Guid.NewGuid() });
            AddText(entity);

            this.HasChanged = true;
        }

        /// <summary>
        /// Loads the report style and shows it in a modal child window with accept and reject
        /// buttons. Only a true result saves it, and GetValueOrDefault turns a null result into
        /// false, so closing the window any other way discards the edits. The template's own
        /// HasChanged is left untouched.
        /// </summary>
        private void EditStyle(object parameter)
        {
            var style = new CheckedReportStyle();
            style.Load();

            var viewModel = new CheckedReportStyleViewModel(style);
            var view = new CheckedReportStyleView();

            var callback = new Action<Boolean?>(result =>
            {
                if (result.GetValueOrDefault())
                {
                    style.Save();
                }
            });

            var childWindow = new ChildWindow(viewModel, view, "Übernehmen", "Nicht übernehmen", callback);
            childWindow.ShowModal();
        }

        /// <summary>
        /// Adds only to the view list and leaves model.Entities alone, so it suits entities whose
        /// models are already in the template. It still sets HasChanged, so building the list this
        /// way leaves the template marked as changed until ClearHasChanged runs.
        /// </summary>
        public void AddEntity(CrossEntityViewModel entity)
        {
            this.entities.Add(entity);

            var childViewModel = entity as ICrossChildViewModel;
            if (childViewModel != null)
            {
                childViewModel.Parent = this;
            }

            this.HasChanged = true;
        }

        /// <summary>
        /// The cast to CrossEntity turns the view model into the model it wraps. The model is added
        /// first, then the view model, and then Parent is set so the child can later delete itself.
        /// </summary>
        public void AddNewEntity(CrossEntityViewModel entity)
        {
            this.model.Entities.Add((CrossEntity)entity);
            this.entities.Add(entity);

            var childViewModel = entity as ICrossChildViewModel;

            if (childViewModel != null)
            {
                childViewModel.Parent = this;
            }

            this.HasChanged = true;
        }

        /// <summary>
        /// Clears the flags from the bottom up, starting with the children. A local recursive
        /// function walks the entities and descends into each subtitle's Legend and Sentences; for
        /// example, a subtitle with two sentences has itself, both sentences and its legend entries
        /// cleared. The template's own flag is cleared last.
        /// </summary>
        public void ClearHasChanged()
        {
            void ClearHasChangedInner(IEnumerable<CrossEntityViewModel> entities)
            {
                foreach (var entity in entities)
                {
                    entity.HasChanged = false;

                    var subtitle = entity as CrossSubtitleViewModel;
                    if (subtitle != null)
                    {
                        ClearHasChangedInner(subtitle.Legend);
                        ClearHasChangedInner(subtitle.Sentences);
                    }
                }
            }

            ClearHasChangedInner(this.Entities);

            this.HasChanged = false;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// This is async void, so an exception from SaveTemplateAsync goes to the synchronization
        /// context instead of to the command. If the save throws, ClearHasChanged is skipped and
        /// the change flags stay set.
        /// </summary>
        private async void Save(object parameter)
        {
            var service = new CrossService();
            await service.SaveTemplateAsync(this.model, this.templatePath);

            this.ClearHasChanged();
        }
        #endregion

        #region ICrossParentViewModel Members
        /// <summary>
        /// Removes the child from the model first, then from the view list. The result reports only
        /// whether the view list held it, and HasChanged is set even when nothing was removed.
        /// </summary>
        bool ICrossParentViewModel.DeleteEntity(CrossEntityViewModel childViewModel)
        {
            this.model.Entities.Remove((CrossEntity)childViewModel);

            var result = this.entities.Remove(childViewModel);
            HasChanged = true;

            return result;
        }
        #endregion
    }
}
