/*
 * Identifies a diagram link between two selection columns by their Ids. Equality and hashing
 * ignore the attached Join, so Contains treats connectors between the same two columns as equal.
 */
using System;
using System.Linq;
using DevExpress.Utils;
using DevExpress.DataAccess.Native.Sql.QueryBuilder;
using DevExpress.DataAccess.Sql;

namespace DevExpress.Xpf.DataAccess.QueryBuilder {
    public class QueryBuilderColumnsConnector : ImmutableObject {
        private readonly int from;
        private readonly int to;

        internal Join Join;
        public QueryBuilderColumnsConnector(int from, int to) {
            this.from = from;
            this.to = to;
        }

        public int From { get { return from; } }
        public int To { get { return to; } }

        public override int GetHashCode() {
            // XOR ignores the order of the Ids: From 3, To 5 and From 5, To 3 both hash to 6,
            // while Equals still tells them apart.
            return from.GetHashCode() ^ to.GetHashCode();
        }
        public override bool Equals(object obj) {
            QueryBuilderColumnsConnector other = obj as QueryBuilderColumnsConnector;
            if(other == null)
                return false;
            return object.Equals(other.from, from) && object.Equals(other.to, to);
        }

        internal void EnsureJoin(Join join) {
            this.Join = join;
        }
    }
}
