// Stand-in for the DevExpress class DevExpress.Diagram.Core.DiagramBinding.
namespace DevExpress.Diagram.Core {
	public class DiagramBinding {
		public DiagramBinding(string propertyName, string expression) {
			PropertyName = propertyName;
			Expression = expression;
		}
		public string PropertyName { get; private set; }
		public string Expression { get; private set; }
	}

	public class BindingEditorViewModel {
		public BindingEditorViewModel(DiagramBinding binding) {
			PropertyName = binding == null ? "Content" : binding.PropertyName;
			Expression = binding == null ? null : binding.Expression;
		}
		public string PropertyName { get; set; }
		public string Expression { get; set; }
		public DiagramBinding GetBinding() {
			return string.IsNullOrEmpty(Expression) ? null : new DiagramBinding(PropertyName, Expression);
		}
	}
}
