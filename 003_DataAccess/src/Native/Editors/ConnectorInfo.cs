/*
 * Extends a master-detail link with the name of the relation it belongs to, and adds two display
 * names that put each query and its column on separate lines.
 */
namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ConnectorInfo : ConditionInfo {
        readonly string relationName;
        public ConnectorInfo(string relationName, string masterQuery, string masterColumn, string detailQuery, string detailColumn) : base(masterQuery, masterColumn, detailQuery, detailColumn) {
            this.relationName = relationName;
        }
        /// <summary>
        /// For example, query Orders and column OrderID give Orders, a line break, then OrderID.
        /// </summary>
        public string MasterName {
            get { return MasterQuery + "\n" + MasterColumn; }
        }
        public string DetailName {
            get { return DetailQuery + "\n" + DetailColumn; }
        }
        public string RelationName {
            get { return relationName; }
        }
        public override int GetHashCode() {
            return base.GetHashCode() ^ RelationName.GetHashCode();
        }
        /// <summary>
        /// The cast makes a plain ConditionInfo unequal here even when its four names match.
        /// RelationName must also match.
        /// </summary>
        public override bool Equals(object obj) {
            var condition = obj as ConnectorInfo;
            if (condition == null)
                return false;
            return base.Equals(obj) && RelationName == condition.RelationName;
        }
    }
}
