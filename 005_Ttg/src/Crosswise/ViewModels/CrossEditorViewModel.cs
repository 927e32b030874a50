/*
 * Lets the user pick an entity in a crosswise template and preview the rendered report. Entities
 * are read straight from the wrapped template view model. CurrentEntity is set from the view when
 * an entity is clicked. The preview command turns the template's model into a document and then
 * into a report shown in a modal dialog.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DevExpress.XtraReports.UI;
using Jalbebex.Ttg.Crosswise.Models;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Smithy.Services;

namespace Jalbebex.Ttg.Crosswise.ViewModels
{
    public sealed class CrossEditorViewModel : ViewModelBase
    {
        public CrossEditorViewModel(CrossTemplateViewModel templateViewModel)
        {
            this.Template = templateViewModel;
        }

        /// <summary>
        /// This class keeps no collection of its own, so additions and removals made through
        /// Template show up here directly.
        /// </summary>
        public ReadOnlyObservableCollection<CrossEntityViewModel> Entities => this.Template.Entities;

        public CrossTemplateViewModel Template { get; }

        private CrossEntityViewModel currentEntity;
        /// <summary>
        /// Only a change of reference raises a notification. IsSelected on the old and new entity
        /// is left to the caller.
        /// </summary>
        public CrossEntityViewModel CurrentEntity
        {
            get => this.currentEntity;
            set
            {
                if (this.currentEntity != value)
                {
                    this.currentEntity = value;
                    RaisePropertyChanged(nameof(this.CurrentEntity));
                }
            }
        }

        public ICommand ShowPreviewCommand => this.CreateOrGetCommand(this.ShowPreview);

        /// <summary>
        /// New service instances are created on each call. The parameter is ignored.
        /// </summary>
        private void ShowPreview(object parameter)
        {
            var theService = new CrossService();
            // The inner cast uses the explicit conversion to CrossEntity to get the underlying
            // model object, which is then narrowed to CrossTemplate.
            var theDocument = theService.CreateSmithyDocument((CrossTemplate)(CrossEntity)this.Template);
            var theSmithyService = new SmithyService();
            var theReport = theSmithyService.GenerateXtraReport(theDocument);
            theReport.ShowPreviewDialog();
        }
    }
}
