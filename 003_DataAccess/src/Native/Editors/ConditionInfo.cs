/*
 * Holds the four names of one master-detail link, a master query and column plus a detail query
 * and column, as an immutable value that is compared by content rather than by reference.
 */
namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ConditionInfo {
        readonly string masterQuery;
        readonly string masterColumn;
        readonly string detailQuery;
        readonly string detailColumn;
        public string MasterQuery {
            get { return masterQuery; }
        }
        public string MasterColumn {
            get { return masterColumn; }
        }
        public string DetailQuery {
            get { return detailQuery; }
        }
        public string DetailColumn {
            get { return detailColumn; }
        }
        public ConditionInfo(string masterQuery, string masterColumn, string detailQuery, string detailColumn) {
            this.masterQuery = masterQuery;
            this.masterColumn = masterColumn;
            this.detailQuery = detailQuery;
            this.detailColumn = detailColumn;
        }
        /// <summary>
        /// Two instances are equal when all four strings match by ordinal comparison. Null or any
        /// object that is not a ConditionInfo is unequal. A ConnectorInfo passes the cast, and only
        /// its four names are compared.
        /// </summary>
        public override bool Equals(object obj) {
            var condition = obj as ConditionInfo;
            if(condition == null)
                return false;
            return MasterQuery == condition.MasterQuery
                && MasterColumn == condition.MasterColumn
                && DetailQuery == condition.DetailQuery
                && DetailColumn == condition.DetailColumn;
        }
        /// <summary>
        /// Combines the four hashes with XOR, so swapping master and detail gives the same hash and
        /// Equals tells them apart. Each value must be non-null, because GetHashCode is called on
        /// every one.
        /// </summary>
        public override int GetHashCode() {
            return MasterQuery.GetHashCode()
                ^ MasterColumn.GetHashCode()
                ^ DetailQuery.GetHashCode()
                ^ DetailColumn.GetHashCode();
        }
    }
}
