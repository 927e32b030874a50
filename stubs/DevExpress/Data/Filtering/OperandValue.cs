// Stand-in for the DevExpress class DevExpress.Data.Filtering.OperandValue.
namespace DevExpress.Data.Filtering {
	public class OperandValue : CriteriaOperator {
		public OperandValue(object value) {
			Value = value;
		}
		public object Value { get; set; }
		/// <summary>
		/// Quotes every non-null value, so 5 gives '5', unlike DevExpress, which writes numbers
		/// unquoted.
		/// </summary>
		public override string ToString() {
			return Value == null ? "null" : "'" + Value + "'";
		}
	}
}
