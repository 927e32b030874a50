// Stand-in for the DevExpress class DevExpress.Utils.ImmutableObject.
namespace DevExpress.Utils {
	public abstract class ImmutableObject {
	}
}
