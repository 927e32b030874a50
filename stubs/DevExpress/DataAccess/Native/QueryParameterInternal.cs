// Stand-in for the DevExpress class DevExpress.DataAccess.Native.QueryParameterInternal.
using System;
using DevExpress.Data;

namespace DevExpress.DataAccess.Native {
	public class QueryParameterInternal : DevExpress.DataAccess.Sql.QueryParameter, IQueryParameter {
		public QueryParameterInternal(string queryName, string name, Type type, object value) : base(name, type, value) {
			QueryName = queryName;
		}
		public string QueryName { get; private set; }
	}
}
