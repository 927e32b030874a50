// Stand-in for the DevExpress class DevExpress.Data.Filtering.CriteriaOperator.
namespace DevExpress.Data.Filtering {
	public abstract class CriteriaOperator {
		public static CriteriaOperator Parse(string criteria, params object[] parameters) {
			// This stores the text unchecked and ignores parameters; DevExpress parses and
			// validates it.
			return string.IsNullOrEmpty(criteria) ? null : new ParsedCriteriaOperator(criteria);
		}
		public static string ToString(CriteriaOperator criteria) {
			return ReferenceEquals(criteria, null) ? string.Empty : criteria.ToString();
		}
		class ParsedCriteriaOperator : CriteriaOperator {
			readonly string text;
			public ParsedCriteriaOperator(string text) {
				this.text = text;
			}
			public override string ToString() {
				return text;
			}
		}
	}
}
