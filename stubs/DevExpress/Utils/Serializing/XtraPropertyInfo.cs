// Stand-in for the DevExpress class DevExpress.Utils.Serializing.XtraPropertyInfo.
namespace DevExpress.Utils.Serializing {
	public class XtraPropertyInfo {
		public XtraPropertyInfo(string name, object value) {
			Name = name;
			Value = value;
		}
		public string Name { get; private set; }
		public object Value { get; private set; }
	}
}
