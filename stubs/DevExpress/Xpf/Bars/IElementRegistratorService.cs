// Stand-in for the DevExpress interface DevExpress.Xpf.Bars.IElementRegistratorService.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Bars {
	public interface IElementRegistratorService {
		IEnumerable<T> GetElements<T>(string name);
	}

	public static class BarNameScope {
		public static T GetService<T>(DependencyObject scope) where T : class {
			return new NameScopeRegistrator(scope) as T;
		}
		class NameScopeRegistrator : IElementRegistratorService {
			readonly DependencyObject scope;
			public NameScopeRegistrator(DependencyObject scope) {
				this.scope = scope;
			}
			public IEnumerable<T> GetElements<T>(string name) {
				var element = scope is FrameworkElement ? ((FrameworkElement)scope).FindName(name) : null;
				return element is T ? new[] { (T)element } : Enumerable.Empty<T>();
			}
		}
	}
}
