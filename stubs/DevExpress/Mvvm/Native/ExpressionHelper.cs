// Stand-in for the DevExpress class DevExpress.Mvvm.Native.ExpressionHelper.
using System;
using System.Linq.Expressions;

namespace DevExpress.Mvvm.Native {
	public static class ExpressionHelper {
		public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> expression) {
			return GetMember(expression.Body).Name;
		}
		public static string GetPropertyName<TProperty>(Expression<Func<TProperty>> expression) {
			return GetMember(expression.Body).Name;
		}
		static System.Reflection.MemberInfo GetMember(Expression body) {
			var unary = body as UnaryExpression;
			return ((MemberExpression)(unary != null ? unary.Operand : body)).Member;
		}
	}
}
