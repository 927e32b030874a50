// Stand-in for the DevExpress class DevExpress.DataAccess.Sql.Join.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;

namespace DevExpress.DataAccess.Sql {
	public class Join {
		public static readonly IEqualityComparer<Join> EqualityComparer = new JoinComparer();
		public Join(Table parent, Table nested, DevExpress.Xpo.DB.JoinType type) {
			Parent = parent;
			Nested = nested;
			Type = type;
			KeyColumns = new List<RelationColumnInfo>();
		}
		public Table Parent { get; private set; }
		public Table Nested { get; private set; }
		public DevExpress.Xpo.DB.JoinType Type { get; set; }
		public List<RelationColumnInfo> KeyColumns { get; private set; }
		class JoinComparer : IEqualityComparer<Join> {
			public bool Equals(Join x, Join y) {
				if(ReferenceEquals(x, y))
					return true;
				if(x == null || y == null)
					return false;
				return x.Parent.ActualName == y.Parent.ActualName && x.Nested.ActualName == y.Nested.ActualName
					&& x.KeyColumns.Select(c => c.ParentKeyColumn + "=" + c.NestedKeyColumn).SequenceEqual(y.KeyColumns.Select(c => c.ParentKeyColumn + "=" + c.NestedKeyColumn));
			}
			public int GetHashCode(Join obj) {
				return obj.Parent.ActualName.GetHashCode() ^ obj.Nested.ActualName.GetHashCode();
			}
		}
	}
}
