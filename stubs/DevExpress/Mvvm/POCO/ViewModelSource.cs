// Stand-in for the DevExpress class DevExpress.Mvvm.POCO.ViewModelSource.
using System;
using System.Linq.Expressions;

namespace DevExpress.Mvvm.POCO {
	public static class ViewModelSource {
		/// <summary>
		/// Gives a plain T, not DevExpress's generated POCO subclass.
		/// </summary>
		public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class {
			return constructorExpression.Compile()();
		}
	}
}
