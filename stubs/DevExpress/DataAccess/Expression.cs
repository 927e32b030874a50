// Stand-in for the DevExpress class DevExpress.DataAccess.Expression.
using System;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess {
	public class Expression {
		public Expression(string expressionString, Type resultType) {
			ExpressionString = expressionString;
			ResultType = resultType;
		}
		public string ExpressionString { get; set; }
		public Type ResultType { get; set; }
	}
}
