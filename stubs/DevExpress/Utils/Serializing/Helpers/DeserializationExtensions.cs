// Stand-in for the DevExpress class DevExpress.Utils.Serializing.Helpers.DeserializationExtensions.
namespace DevExpress.Utils.Serializing.Helpers {
	public static class DeserializationExtensions {
		public static DevExpress.Diagram.Core.Native.DeserializingContainer DeserializingContainer(this XtraItemEventArgs e) {
			return e.RootObject as DevExpress.Diagram.Core.Native.DeserializingContainer ?? new DevExpress.Diagram.Core.Native.DeserializingContainer(new DevExpress.Diagram.Core.Native.RootDeserializationContext());
		}
	}
}
