// Stand-in for the DevExpress enum DevExpress.DataAccess.UI.Localization.DataAccessUIStringId.
using System;

namespace DevExpress.DataAccess.UI.Localization {
	public enum DataAccessUIStringId {
		Button_Cancel,
		Button_OK,
		Button_Preview,
		ConnectionProperties_SslModeDefault,
		ConnectionProperties_SslModeNone,
		ExpressionEditorViewTitle,
		FiltersView,
		JoinEditorEqualOperator,
		JoinEditorFillAllFieldsException,
		JoinEditorGreaterOperator,
		JoinEditorGreaterOrEqualOperator,
		JoinEditorLessOperator,
		JoinEditorLessOrEqualOperator,
		JoinEditorNotEqualOperator,
		LoadingDataException,
		LoadingDataSourceAborted,
		LoadingDatasourceOutOfMemoryError,
		MasterDetailEditorColumnsHasDifferentTypesConfirmation,
		MasterDetailEditorEditQueryRelations,
		MasterDetailEditorForm_Title,
		MasterDetailEditorMultipleValidationErrorsMessage,
		MessageBoxErrorTitle,
		MessageBoxWarningTitle,
		MessageCannotLoadDatabasesList,
		QueryBuilder,
		QueryBuilderCircularRelationWarning,
		QueryBuilderColumns_GroupBy,
		QueryBuilderJoinTypeUpdatingConfirmation,
		QueryBuilderRelationBetweenTwoColumnsOfTheSameTable,
		QueryBuilder_AddToSelect,
		QueryBuilder_Delete,
		QueryBuilder_DeleteCondition,
		QueryBuilder_DeleteRelation,
		QueryBuilder_EditRelation,
		QueryBuilder_RemoveFromSelect,
		QueryBuilder_Rename,
		QueryBuilder_SortAscending,
		QueryBuilder_SortDescending,
		QueryDesignControlDataPreviewCaption,
		QueryDesignControlDataPreviewCaption_All,
		QueryDesignControlRemoveTables,
		QueryFilter_AddQueryParameter,
		QueryFilter_BindTo,
		QueryFilter_CreateQueryParameter,
		SortingTypeAscending,
		SortingTypeDescending,
		UpdateDBSchemaCaption,
		UpdateSchemaCaption,
		UpdateSchemaComplete,
		UpdateSchemaDataSourceIsNotReady,
		WizardCannotConnectMessage,
		WizardPageChooseJsonSchema,
		WizardPageChooseJsonSource,
		WizardPageChooseXPObjectSourceConnectionType,
		WizardPageConfigureEFFilters_ChooseEntityPlaceholder,
		WizardPageConfigureParameters,
		WizardPageObjectConstructorParameters,
		WizardPageObjectMemberParameters,
		WizardPageSaveConnection,
		WizardTitleDatasource
	}

	public class DataAccessUILocalizer : DevExpress.Utils.Localization.XtraLocalizer<DataAccessUIStringId> {
		static DataAccessUILocalizer() {
			if(Active == null)
				Active = new DataAccessUILocalizer();
		}
		/// <summary>
		/// Gives the enum member's name (Button_OK gives "Button_OK"), unlike DevExpress, whose
		/// default localizer gives readable English text.
		/// </summary>
		public override string GetLocalizedString(DataAccessUIStringId id) {
			return id.ToString();
		}
		public static string GetString(DataAccessUIStringId id) {
			return Active.GetLocalizedString(id);
		}
	}

	public static class DataAccessUILocalizerExtensions {
		public static string GetString(this DataAccessUIStringId id) {
			return DataAccessUILocalizer.GetString(id);
		}
	}
}
