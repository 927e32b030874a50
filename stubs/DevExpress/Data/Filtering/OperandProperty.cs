// Stand-in for the DevExpress class DevExpress.Data.Filtering.OperandProperty.
namespace DevExpress.Data.Filtering {
	public class OperandProperty : CriteriaOperator {
		public OperandProperty(string propertyName) {
			PropertyName = propertyName;
		}
		public string PropertyName { get; set; }
		public override string ToString() {
			return "[" + PropertyName + "]";
		}
	}
}
