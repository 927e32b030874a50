/*
 * Forwards parameter renames made in a ParametersEditor2 to the filter view model it is bound to,
 * so that the filter can follow the new name. The behavior subscribes to the editor's
 * RenameParameter event when attached and unsubscribes when detached. ViewModel is a dependency
 * property, so it can be set by binding.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System.Windows;
	using DevExpress.DataAccess.UI.EntityFramework;
	using DevExpress.Mvvm.UI.Interactivity;
	using DevExpress.Mvvm.UI.Native;
	using DevExpress.Xpf.DataAccess.Native.Editors;

	public class ConfigureEFFiltersPageParametersEditorBehavior : Behavior<ParametersEditor2> {
		public static readonly DependencyProperty ViewModelProperty;

		static ConfigureEFFiltersPageParametersEditorBehavior() {
			DependencyPropertyRegistrator<ConfigureEFFiltersPageParametersEditorBehavior>.New()
				.Register(d => d.ViewModel, out ViewModelProperty, (DBSetFilterViewModel)null);
		}

		public DBSetFilterViewModel ViewModel {
			get { return (DBSetFilterViewModel)GetValue(ViewModelProperty); }
			set { SetValue(ViewModelProperty, value); }
		}

		protected override void OnAttached() {
			base.OnAttached();
			AssociatedObject.RenameParameter += OnRenameParameter;
		}
		protected override void OnDetaching() {
			base.OnDetaching();
			AssociatedObject.RenameParameter -= OnRenameParameter;
		}

		/// <summary>
		/// Does nothing while no view model is bound; otherwise it passes the old and new names on
		/// unchanged.
		/// </summary>
		void OnRenameParameter(object sender, RenameParameterEventArgs e) {
			if(ViewModel == null) return;
			ViewModel.OnRenameParameter(e.OldName, e.NewName);
		}
	}
}
