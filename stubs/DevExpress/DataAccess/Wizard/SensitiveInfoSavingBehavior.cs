// Stand-in for the DevExpress enum DevExpress.DataAccess.Wizard.SensitiveInfoSavingBehavior.
namespace DevExpress.DataAccess.Wizard {
	public enum SensitiveInfoSavingBehavior {
		Prompt,
		Always,
		Never
	}
}
