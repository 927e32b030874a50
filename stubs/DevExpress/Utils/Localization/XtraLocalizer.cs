// Stand-in for the DevExpress class DevExpress.Utils.Localization.XtraLocalizer.
namespace DevExpress.Utils.Localization {
	public abstract class XtraLocalizer<T> where T : struct {
		public virtual string GetLocalizedString(T id) {
			return id.ToString();
		}
	}
}
