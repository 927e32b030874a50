/*
 * Supplies the dialog-based hooks for the master-detail runner base. CreateView builds a
 * MasterDetailViewModel, Show displays it in a modal dialog with OK/Cancel commands, and Close
 * dismisses it. CreateSub hands legacy settings to a separate LegacyMasterDetailRunner that shares
 * the same message-box accessor.
 */
using System.Text;
using DevExpress.DataAccess.Native.Sql.MasterDetail;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using LegacyEditorSettings = DevExpress.DataAccess.Native.Sql.MasterDetail.LegacyEditorSettings;
using DevExpress.DataAccess.UI.Localization;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
	public class MasterDetailRunner : MasterDetailRunnerBase {
		readonly IMasterDetailDialogAccessor masterDetailDialogAccessor;
		readonly IMessageBoxAccessor messageBoxAccessor;
		readonly bool useLegacyMasterDetailEditor;

		public MasterDetailRunner(IMasterDetailDialogAccessor masterDetailDialogAccessor, IMessageBoxAccessor messageBoxAccessor, bool useLegacyMasterDetailEditor) {
			this.masterDetailDialogAccessor = masterDetailDialogAccessor;
			this.messageBoxAccessor = messageBoxAccessor;
			this.useLegacyMasterDetailEditor = useLegacyMasterDetailEditor;
		}

		/// <summary>
		/// Views that are not an IMasterDetailEditorViewModel are ignored, because Do skips the
		/// call when the cast yields null.
		/// </summary>
		protected override void Close(IMasterDetailView view) {
			((view as IMasterDetailEditorViewModel)).Do(x => x.Close());
		}

		protected override IMasterDetailRunner CreateSub(LegacyEditorSettings settings) {
			return new LegacyMasterDetailRunner(settings, messageBoxAccessor);
		}

		protected override IMasterDetailView CreateView() {
			return MasterDetailViewModel.Create(messageBoxAccessor, useLegacyMasterDetailEditor);
		}

		/// <summary>
		/// The OK command passes its event args to the view model's Apply. That lets a failed
		/// validation set Cancel and keep the dialog open.
		/// </summary>
		protected override void Show(IMasterDetailView view) {
			var commands = new OkCancelCommandManager().GenerateCommands(e =>
				((view as IMasterDetailEditorViewModel)).Do(x => x.Apply(e)));

			masterDetailDialogAccessor.DoWithService(
				dialog => dialog.ShowDialog(commands, DataAccessUILocalizer.GetString(DataAccessUIStringId.MasterDetailEditorForm_Title), view)
				);
		}
	}
}
