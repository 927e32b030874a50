/*
 * Plain settable data for a password request: file name, password, save choice, JustificationText
 * and error flag.
 */
using DevExpress.Utils;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	public class PasswordRequestViewModel : ImmutableObject {
		public string FileName { get; set; }
		public string Password { get; set; }
		public bool SavePassword { get; set; }
		public string JustificationText { get; set; }
		public bool IsError { get; set; }
	}
}
