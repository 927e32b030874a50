// Stand-in for the DevExpress class DevExpress.Xpf.DataAccess.Native.Editors.AliasedItem.
using DevExpress.Data;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class AliasedItem {
		public AliasedItem(string itemName, string itemDisplayName) {
			ItemName = itemName;
			ItemDisplayName = itemDisplayName ?? itemName;
		}
		public string ItemName { get; private set; }
		public string ItemDisplayName { get; private set; }
		public override bool Equals(object obj) {
			var other = obj as AliasedItem;
			return other != null && other.ItemName == ItemName;
		}
		public override int GetHashCode() {
			return ItemName == null ? 0 : ItemName.GetHashCode();
		}
		public override string ToString() {
			return ItemDisplayName;
		}
	}
}
