// Stand-in for the DevExpress interface DevExpress.Utils.Serializing.IXtraSupportDeserializeCollection.
namespace DevExpress.Utils.Serializing {
	public interface IXtraSupportDeserializeCollection {
		bool ClearCollection(string propertyName, XtraItemEventArgs e);
		void BeforeDeserializeCollection(string propertyName, XtraItemEventArgs e);
		void AfterDeserializeCollection(string propertyName, XtraItemEventArgs e);
	}
}
