// Stand-in for the DevExpress class DevExpress.XtraReports.Parameters.LookUpValue.
using System.Windows.Media.Imaging;

namespace DevExpress.XtraReports.Parameters {
	public class LookUpValue {
		public LookUpValue() {
		}
		public LookUpValue(object value, string description) {
			Value = value;
			Description = description;
		}
		public object Value { get; set; }
		public string Description { get; set; }
	}
}
