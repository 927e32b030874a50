// Stand-in for the DevExpress enum DevExpress.Diagram.Core.Native.BindingIndicatorState.
namespace DevExpress.Diagram.Core.Native {
	public enum BindingIndicatorState {
		NotVisible,
		Visible,
		Bound
	}

	public interface IBindingIndicatorAdorner {
		bool IsMouseOver { get; set; }
		void Update(BindingIndicatorState state);
	}
}
