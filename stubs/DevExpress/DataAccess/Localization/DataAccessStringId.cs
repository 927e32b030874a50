// Stand-in for the DevExpress enum DevExpress.DataAccess.Localization.DataAccessStringId.
namespace DevExpress.DataAccess.Localization {
	public enum DataAccessStringId {
		AddParameterDialogSortTypeUnknown,
		ConfigureMasterDetailFormQueryColumnErrorMessage,
		ConfigureMasterDetailFormQueryErrorMessage,
		ConfigureParameter_QueryParameterType_All,
		DataItem_DefaultName,
		DefaultQueryParameterName,
		FilterEditor_CustomExpression,
		QueryBuilderColumnExpressionDefaultName,
		QueryBuilderColumnsConnectorAndSeparator,
		QueryBuilderFunctionItemFieldName,
		QueryFilter_ParameterPrefix,
		SelectTable_AllColumns,
		TableAlias,
		WaitFormDBConnectionCaption
	}

	public class DataAccessLocalizer : DevExpress.Utils.Localization.XtraLocalizer<DataAccessStringId> {
		static DataAccessLocalizer() {
			if(Active == null)
				Active = new DataAccessLocalizer();
		}
		public override string GetLocalizedString(DataAccessStringId id) {
			// This returns the enum member name, such as "TableAlias", rather than the localized
			// text that DevExpress gives.
			return id.ToString();
		}
		public static string GetString(DataAccessStringId id) {
			return Active.GetLocalizedString(id);
		}
	}
}
