// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.TemplateDiagramDesigner.
using System;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public static class TemplateDiagramDesigner {
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IDiagramItem, DiagramBinding> bindings = new System.Runtime.CompilerServices.ConditionalWeakTable<IDiagramItem, DiagramBinding>();
		public static readonly Func<string, string> WindowTitleConverter = title => string.IsNullOrEmpty(title) ? "Template Designer" : title + " - Template Designer";
		public static readonly string[] HiddenRibbonPages = { "ViewPage" };
		public static readonly string[] HiddenRibbonGroups = { "FileGroup" };
		public static readonly string[] HiddenRibbonItems = { "NewFileItem", "OpenFileItem" };
		public static readonly Dictionary<string, string> MovingRibbonGroupMap = new Dictionary<string, string>();
		public static readonly Dictionary<string, string> MovingRibbonItemMap = new Dictionary<string, string>();
		public static readonly Dictionary<string, IEnumerable<Tuple<string, string>>> UpdateRibbonItemMap = new Dictionary<string, IEnumerable<Tuple<string, string>>>();
		public static void SetDiagramDesignProperties(IDiagramControl diagram, IDiagramControl templateDiagram) {
			templateDiagram.LayoutSettings = diagram.LayoutSettings;
		}
		public static void SetDefaultSerializableDiagramProperties(IDiagramControl diagram) {
			diagram.LayoutSettings = null;
		}
		public static void InitializeTemplateDesignerDiagram(IDiagramControl diagram, Func<IDiagramItem, IBindingIndicatorAdorner> createAdorner, Func<IDiagramItem, DiagramBinding> showBindingEditor) {
			foreach(var item in diagram.SelectedItems)
				createAdorner(item).Update(GetContentBinding(item) == null ? BindingIndicatorState.NotVisible : BindingIndicatorState.Bound);
		}
		public static BindingEditorViewModel InitBindingEditorViewModel(IDiagramItem item) {
			return new BindingEditorViewModel(GetContentBinding(item));
		}
		public static DiagramBinding GetContentBinding(IDiagramItem item) {
			DiagramBinding binding;
			return bindings.TryGetValue(item, out binding) ? binding : null;
		}
		public static IInputElement CreateEditBindingInputElement(IDiagramItem item, Func<IDiagramItem, DiagramBinding> showBindingEditor) {
			return new EditBindingInputElement(item, showBindingEditor);
		}
		class EditBindingInputElement : IInputElement {
			public EditBindingInputElement(IDiagramItem item, Func<IDiagramItem, DiagramBinding> showBindingEditor) {
				Item = item;
				ShowBindingEditor = showBindingEditor;
			}
			public IDiagramItem Item { get; private set; }
			public Func<IDiagramItem, DiagramBinding> ShowBindingEditor { get; private set; }
		}
	}
}
