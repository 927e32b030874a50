// Stand-in for the DevExpress class DevExpress.Mvvm.POCO.POCOViewModelExtensions.
using System;
using System.Linq.Expressions;

namespace DevExpress.Mvvm.POCO {
	public static class POCOViewModelExtensions {
		public static void RaisePropertyChanged<T, TProperty>(this T viewModel, Expression<Func<T, TProperty>> propertyExpression) {
			var bindable = viewModel as BindableBase;
			// A view model that is not a BindableBase is silently skipped here, while DevExpress
			// throws for an object that is not a POCO view model.
			if(bindable != null)
				bindable.RaisePropertyChangedByName(DevExpress.Mvvm.Native.ExpressionHelper.GetPropertyName(propertyExpression));
		}
	}
}
