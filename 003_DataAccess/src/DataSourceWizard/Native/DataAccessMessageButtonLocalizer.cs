/*
 * Supplies the localized captions for the OK and Cancel message buttons from the data access UI
 * string table.
 */
namespace DevExpress.Xpf.DataAccess.DataSourceWizard.Native {
	using System;
	using DevExpress.DataAccess.UI.Localization;
	using DevExpress.Mvvm;

	internal class DataAccessMessageButtonLocalizer : IMessageButtonLocalizer {
		string IMessageButtonLocalizer.Localize(MessageResult button) {
			// Only OK and Cancel are mapped; any other button result throws NotSupportedException.
			switch(button) {
				case MessageResult.OK:
					return DataAccessUILocalizer.GetString(DataAccessUIStringId.Button_OK);
				case MessageResult.Cancel:
					return DataAccessUILocalizer.GetString(DataAccessUIStringId.Button_Cancel);
			}
			throw new NotSupportedException();
		}
	}
}
