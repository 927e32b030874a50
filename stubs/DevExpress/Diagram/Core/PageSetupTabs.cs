// Stand-in for the DevExpress enum DevExpress.Diagram.Core.PageSetupTabs.
namespace DevExpress.Diagram.Core {
	public enum PageSetupTabs {
		PageSize
	}
}
