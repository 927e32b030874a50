// Stand-in for the DevExpress class DevExpress.Xpf.ExpressionEditor.AutoCompleteListViewModel.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.ExpressionEditor {
	public class AutoCompleteListViewModel {
		public string Text { get; set; }
		public string GetText() {
			return Text ?? string.Empty;
		}
	}

	public class ExpressionEditorControl : Control {
		readonly ICommand saveCommand;
		public ExpressionEditorControl() {
			AutoCompleteListViewModel = new AutoCompleteListViewModel();
			saveCommand = new DevExpress.Mvvm.DelegateCommand(Save, CanSaveExpression);
		}
		public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register("Expression", typeof(string), typeof(ExpressionEditorControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public string Expression { get { return (string)GetValue(ExpressionProperty); } set { SetValue(ExpressionProperty, value); } }
		public DevExpress.Data.Controls.ExpressionEditor.ExpressionEditorContext Context { get; set; }
		public AutoCompleteListViewModel AutoCompleteListViewModel { get; private set; }
		public ICommand SaveCommand { get { return saveCommand; } }
		protected virtual bool CanSaveExpression() {
			return AutoCompleteListViewModel != null;
		}
		void Save() {
			Expression = AutoCompleteListViewModel.GetText();
		}
	}
}
