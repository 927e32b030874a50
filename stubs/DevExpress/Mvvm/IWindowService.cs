// Stand-in for the DevExpress interface DevExpress.Mvvm.IWindowService.
namespace DevExpress.Mvvm {
	public interface IWindowService {
		string Title { get; set; }
		void Show(string documentType, object viewModel, object parameter, object parentViewModel);
	}

	public static class WindowServiceExtensions {
		public static void Show(this IWindowService service, object viewModel) {
			service.Show(null, viewModel, null, null);
		}
	}
}
