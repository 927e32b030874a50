// Stand-in for the DevExpress class DevExpress.DataAccess.Sql.QueryParameter.
using System;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Sql {
	public class QueryParameter : DevExpress.Data.IParameter {
		public QueryParameter() {
		}
		public QueryParameter(string name, Type type, object value) {
			Name = name;
			Type = type;
			Value = value;
		}
		public string Name { get; set; }
		public Type Type { get; set; }
		public object Value { get; set; }
		public static QueryParameter FromIParameter(DevExpress.Data.IParameter parameter) {
			return new QueryParameter(parameter.Name, parameter.Type, parameter.Value);
		}
	}
}
