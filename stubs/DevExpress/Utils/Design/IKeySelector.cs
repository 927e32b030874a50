// Stand-in for the DevExpress interface DevExpress.Utils.Design.IKeySelector.
namespace DevExpress.Utils.Design {
	public interface IKeySelector {
		object GetKey(object obj);
	}
}
