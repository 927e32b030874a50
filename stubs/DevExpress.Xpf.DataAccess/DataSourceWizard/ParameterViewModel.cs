// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.DataSourceWizard.ParameterViewModel.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	public class ParameterViewModel : BindableBase, IParameter, DevExpress.DataAccess.UI.IParameterViewModel, IDataErrorInfo {
		string name;
		Type type;
		object value;
		bool isExpression;
		protected ParameterViewModel(IParameter parameter, IEnumerable<IParameter> sourceParameters, bool fixedParameter) {
			name = parameter.Name;
			isExpression = parameter.Type == typeof(DevExpress.DataAccess.Expression);
			type = isExpression && parameter.Value is DevExpress.DataAccess.Expression ? ((DevExpress.DataAccess.Expression)parameter.Value).ResultType : parameter.Type;
			value = parameter.Value;
			SourceParameters = sourceParameters ?? Enumerable.Empty<IParameter>();
			FixedParameter = fixedParameter;
		}
		public static ParameterViewModel Create(IParameter parameter, IEnumerable<IParameter> sourceParameters) {
			return new ParameterViewModel(parameter, sourceParameters, false);
		}
		public static ParameterViewModel Create(IParameter parameter, IEnumerable<IParameter> sourceParameters, bool fixedParameter) {
			return new ParameterViewModel(parameter, sourceParameters, fixedParameter);
		}
		public IEnumerable<IParameter> SourceParameters { get; private set; }
		public bool FixedParameter { get; private set; }
		public string Name { get { return name; } set { SetProperty(ref name, value, "Name"); } }
		public Type Type { get { return type; } set { SetProperty(ref type, value, "Type"); } }
		public object Value { get { return value; } set { SetProperty(ref this.value, value, "Value"); } }
		public bool IsExpression { get { return isExpression; } set { SetProperty(ref isExpression, value, "IsExpression"); } }
		public Type ParameterResultType { get { return IsExpression ? typeof(DevExpress.DataAccess.Expression) : Type; } }
		Type IParameter.Type { get { return ParameterResultType; } set { Type = value; } }
		public string Error { get { return this["Name"]; } }
		public string this[string columnName] {
			get {
				if(columnName == "Name" && string.IsNullOrWhiteSpace(Name))
					return "The parameter name cannot be empty.";
				return null;
			}
		}
	}
}
