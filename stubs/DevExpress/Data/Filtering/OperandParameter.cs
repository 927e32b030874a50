// Stand-in for the DevExpress class DevExpress.Data.Filtering.OperandParameter.
namespace DevExpress.Data.Filtering {
	public class OperandParameter : OperandValue {
		public OperandParameter(string parameterName) : base(null) {
			ParameterName = parameterName;
		}
		public string ParameterName { get; set; }
		public override string ToString() {
			return "?" + ParameterName;
		}
	}
}
