/*
 * Selects the DataTemplate for a wizard page object by looking up resources along its type
 * hierarchy; a null item or a container that is not a FrameworkElement gets null.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	public class DataSourceWizardPageTemplateSelector : DataTemplateSelector {
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			return TryFindResource(item, container as FrameworkElement);
		}

		protected static DataTemplate TryFindResource(object item, FrameworkElement container) {
			if(item == null || container == null) return null;
			
			// Yields the runtime type, then each base type; the first DataTemplate found wins, so
			// the most derived match is used.
			var dataTypes = item.GetType().Unfold(x => x.BaseType, x => x == null);
			var resources = dataTypes.Select(container.TryFindResource).OfType<DataTemplate>();
			var resource = resources.FirstOrDefault();
			return resource;
		}
	}
}
