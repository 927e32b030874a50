/*
 * A WPF templated control that shows a parameters grid view model and passes two per-row commands
 * into that view model, along with factory callbacks that build a property-grid view and an
 * expression-editor view, each reaching its dialog service through a template property. The static
 * constructor registers the dependency properties, a direct routed event and an inherited
 * read-only attached Editor property, and the instance constructor points that property at the
 * control itself. Elements inside the template can therefore reach the owning editor through
 * GetEditor. After the template is applied, the control listens to cell edits in the grid and
 * raises RenameParameter when the Name column changes. ViewModel must be set before either command
 * runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.DataAccess.Native.ParametersGrid;
using DevExpress.DataAccess.UI;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.ExpressionEditor;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.DataAccess.Native.Editors
{
    [TemplatePart(Name = PART_GridControl, Type = typeof(GridControl))]
    public class ParametersEditor2 : Control
    {
        private const string PART_GridControl = "PART_GridControl";

        public static readonly DependencyProperty ViewModelProperty;
        public static readonly DependencyProperty UseLegacyExpressionEditorProperty;
        public static readonly DependencyProperty EditorProperty;
        public static readonly DependencyProperty ExternalParameterEditorDialogServiceTemplateProperty;
        public static readonly DependencyProperty ExpressionEditorDialogServiceTemplateProperty;

        private static readonly DependencyPropertyKey EditorPropertyKey;

        private static readonly Action<ParametersEditor2, Action<IDialogService>> externalParameterEditorDialogServiceAccessor;

        private static readonly Action<ParametersEditor2, Action<IDialogService>> expressionEditorDialogServiceAccessor;

        public static readonly RoutedEvent RenameParameterEvent;

        private readonly ICommand createExternalParameterCommand;
        private readonly ICommand runExpressionEditorCommand;

        static ParametersEditor2() {
            // Direct routing means only handlers attached to this control receive RenameParameter;
            // the event does not bubble to ancestors.
            RenameParameterEvent = EventManager.RegisterRoutedEvent("RenameParameter", RoutingStrategy.Direct, typeof(RenameParameterEventHandler), typeof(ParametersEditor2));
	        DependencyPropertyRegistrator<ParametersEditor2>
                .New()
                .Register(d => d.ViewModel, out ViewModelProperty, (IParametersGridViewModel)null)
                .Register(d => d.UseLegacyExpressionEditor, out UseLegacyExpressionEditorProperty, false)
                .RegisterAttachedReadOnly((DependencyObject d) => GetEditor(d), out EditorPropertyKey, out EditorProperty, (ParametersEditor2)null, FrameworkPropertyMetadataOptions.Inherits)
                .RegisterServiceTemplateProperty(d => d.ExternalParameterEditorDialogServiceTemplate, out ExternalParameterEditorDialogServiceTemplateProperty, out externalParameterEditorDialogServiceAccessor)
                .RegisterServiceTemplateProperty(d => d.ExpressionEditorDialogServiceTemplate, out ExpressionEditorDialogServiceTemplateProperty, out expressionEditorDialogServiceAccessor)
                .OverrideDefaultStyleKey();
        }
        public ICommand CreateExternalParameterCommand { get { return createExternalParameterCommand; } }
        public ICommand RunExpressionEditorCommand { get { return runExpressionEditorCommand; } }
        [Category("Behavior")]
        public event RenameParameterEventHandler RenameParameter
        {
            add { AddHandler(RenameParameterEvent, value); }
            remove { RemoveHandler(RenameParameterEvent, value); }
        }
        public IParametersGridViewModel ViewModel
        {
            get { return (IParametersGridViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        public bool UseLegacyExpressionEditor
        {
            get { return (bool)GetValue(UseLegacyExpressionEditorProperty); }
            set { SetValue(UseLegacyExpressionEditorProperty, value); }
        }

        public ParametersEditor2()
        {
            // Setting the inherited attached property on the control itself is what makes
            // GetEditor work for its descendants.
            SetEditor(this, this);
            // Both commands take the grid row's IParameterViewModel as their command parameter and
            // forward it to the handlers below.
            createExternalParameterCommand = DelegateCommandFactory.Create<IParameterViewModel>(CreateExternalParameter);
            runExpressionEditorCommand = DelegateCommandFactory.Create<IParameterViewModel>(RunExpressionEditor);
        }
        public static ParametersEditor2 GetEditor(DependencyObject obj) 
        { 
            return (ParametersEditor2)obj.GetValue(EditorProperty); 
        }
        private static void SetEditor(DependencyObject obj, ParametersEditor2 editor) 
        { 
            obj.SetValue(EditorPropertyKey, editor);
        }
        protected void DoWithExternalParameterEditorDialogService(Action<IDialogService> action) 
        { 
            externalParameterEditorDialogServiceAccessor(this, action);
        }
        public DataTemplate ExternalParameterEditorDialogServiceTemplate
        {
            get { return (DataTemplate)GetValue(ExternalParameterEditorDialogServiceTemplateProperty); }
            set { SetValue(ExternalParameterEditorDialogServiceTemplateProperty, value); }
        }
        protected void DoWithExpressionEditorDialogService(Action<IDialogService> action) 
        { 
            expressionEditorDialogServiceAccessor(this, action);
        }
        public DataTemplate ExpressionEditorDialogServiceTemplate
        {
            get { return (DataTemplate)GetValue(ExpressionEditorDialogServiceTemplateProperty); }
            set { SetValue(ExpressionEditorDialogServiceTemplateProperty, value); }
        }
        protected virtual IPropertyGridView CreatePropertyGridView()
        {
            IParameterService parameterService = ViewModel.With((IParametersGridViewModel x) => x.ParameterService);
            // The view is handed a dialog accessor that calls back into this control, so the
            // dialog service is looked up from the template property only when the view actually
            // uses it.
            return new PropertyGridView(new ExternalParameterEditorDialogAccessor(DoWithExternalParameterEditorDialogService), null, parameterService);
        }

        protected virtual IExpressionEditorView CreateExpressionEditorView(string expression)
        {
            IParameterService parameterService = ViewModel.With((IParametersGridViewModel x) => x.ParameterService);
            // UseLegacyExpressionEditor is read each time a view is created, so changing it
            // affects the next expression editor that opens.
            return new ExpressionEditorView2(new ExpressionEditorDialogAccessor(DoWithExpressionEditorDialogService), null, parameterService, UseLegacyExpressionEditor);
        }

        protected virtual ExpressionEditorContext CreateExpressionEditorContext()
        {
            return ExpressionEditorContextHelper.GetContext();
        }

        /// <summary>
        /// The factory methods are passed as delegates, so the view model decides whether and when
        /// a view is built; a null ViewModel makes this call throw.
        /// </summary>
        void CreateExternalParameter(IParameterViewModel record) { ViewModel.OnCreateExternalParameter(CreatePropertyGridView, record); }

        void RunExpressionEditor(IParameterViewModel record) { ViewModel.OnExpressionEdit(CreateExpressionEditorView, CreateExpressionEditorContext, record); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template lacks the grid part, or its view is not a GridViewBase, the method
            // returns early and RenameParameter is never raised.
            GridControl grid = GetTemplateChild(PART_GridControl) as GridControl;
            if (grid == null) return;
            
            GridViewBase gridView = grid.View as GridViewBase;
            if (gridView == null) return;

            gridView.CellValueChanged += OnCellValueChanged;
        }

        void OnCellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // The field name comes from a lambda rather than a literal, so it follows the Name
            // property; only edits in that column go on.
            string fieldName = ExpressionHelper.GetPropertyName((IParameterViewModel x) => x.Name);
            if (e.Column.FieldName != fieldName) return;

            // The old and new cell values become the event's names; editing "p1" to "p2" raises
            // RenameParameter with "p1" and "p2".
            RaiseRenameParameter(new RenameParameterEventArgs(RenameParameterEvent, this, (string)e.OldValue, (string)e.Value));
        }

        /// <summary>
        /// Virtual, so a derived editor can intercept or replace the event before it is raised.
        /// </summary>
        protected virtual void RaiseRenameParameter(RenameParameterEventArgs e)
        {
            RaiseEvent(e);
        }
    }
}
