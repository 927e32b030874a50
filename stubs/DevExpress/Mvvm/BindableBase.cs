// Stand-in for the DevExpress class DevExpress.Mvvm.BindableBase.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DevExpress.Mvvm {
	public abstract class BindableBase : INotifyPropertyChanged {
		readonly Dictionary<string, object> propertyBag = new Dictionary<string, object>();
		public event PropertyChangedEventHandler PropertyChanged;
		protected T GetProperty<T>(Expression<Func<T>> expression) {
			object value;
			return propertyBag.TryGetValue(GetPropertyName(expression), out value) ? (T)value : default(T);
		}
		protected bool SetProperty<T>(Expression<Func<T>> expression, T value) {
			var name = GetPropertyName(expression);
			if(Equals(GetProperty(expression), value))
				return false;
			propertyBag[name] = value;
			RaisePropertyChanged(name);
			return true;
		}
		protected bool SetProperty<T>(ref T storage, T value, string propertyName) {
			if(Equals(storage, value))
				return false;
			storage = value;
			RaisePropertyChanged(propertyName);
			return true;
		}
		internal void RaisePropertyChangedByName(string propertyName) {
			RaisePropertyChanged(propertyName);
		}
		protected void RaisePropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		protected void RaisePropertyChanged<T>(Expression<Func<T>> expression) {
			RaisePropertyChanged(GetPropertyName(expression));
		}
		protected void RaisePropertiesChanged<T1, T2>(Expression<Func<T1>> expression1, Expression<Func<T2>> expression2) {
			RaisePropertyChanged(expression1);
			RaisePropertyChanged(expression2);
		}
		public static string GetPropertyName<T>(Expression<Func<T>> expression) {
			return ((MemberExpression)expression.Body).Member.Name;
		}
	}
}
