namespace Jalbebex.Gizmo.Storage
{
    /// <summary>
    /// Common configuration values that rarely should need to changed.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// In-code name and key to the current Azure Blob Storage account used for jalbebex-level data.
        /// </summary>
        public const string JalbebexStorageName = "JalbebexStorage";

        /// <summary>
        /// In-code name and key to the current Azure Blob Storage account used for data related to the end-to-end process of sheets.
        /// </summary>
        public const string EverywhereStorageName = "EverywhereStorage";

        /// <summary>
        /// Name of the table for schools. Stored in the current Azure Blob Storage account.
        /// </summary>
        public const string SchoolsTable = "Schools";

        /// <summary>
        /// Name of the table for accounts. Stored in the current Azure Blob Storage account.
        /// </summary>
        public const string AccountsTable = "Accounts";

        /// <summary>
        /// Name of the table for sheets. Stored in the Azure Blob Storage account for sheets.
        /// </summary>
        public const string SheetsTable = "Sheets";

        /// <summary>
        /// Name of the table for sheet nodes. Stored in the Azure Blob Storage account for sheets.
        /// </summary>
        public const string SheetNodesTable = "SheetNodes";

        /// <summary>
        /// Name of the table for sheet values. Stored in the Azure Blob Storage account for sheets.
        /// </summary>
        public const string SheetValuesTable = "SheetValues";

        /// <summary>
        /// Name of the table for sheet results. Stored in the Azure Blob Storage account for sheets.
        /// </summary>
        public const string SheetResultsTable = "SheetResults";

        /// <summary>
        /// Name of the table for form templates. Stored in the Azure Blob Storage account for sheets.
        /// </summary>
        public const string TemplatesTable = "Templates";

        /// <summary>
        /// Blob container name where logs are stored, must end with a slash (/).
        /// </summary>
        public const string LogsContainer = "logs/";

        /// <summary>
        /// Blob container name where form templates are stored, must end with a slash (/).
        /// </summary>
        public const string TemplatesContainer = "templates/";

        /// <summary>
        /// Blob container name where sheet results are stored, must end with a slash (/).
        /// </summary>
        public const string SheetResultsContainer = "sheet-results/";

        /// <summary>
        /// Name of the current Azure Blob Storage account to store schools.
        /// </summary>
        public const string SchoolsStorage = JalbebexStorageName;

        /// <summary>
        /// Name of the current Azure Blob Storage account to store accounts.
        /// </summary>
        public const string AccountsStorage = JalbebexStorageName;

        /// <summary>
        /// Name of the current Azure Blob Storage account to store sheets.
        /// </summary>
        public const string SheetsStorage = EverywhereStorageName;

        /// <summary>
        /// Name of the current Azure Blob Storage account to store sheet nodes.
        /// </summary>
        public const string SheetNodesStorage = EverywhereStorageName;

        /// <summary>
        /// Name of the current Azure Blob Storage account to store sheet values.
        /// </summary>
        public const string SheetValuesStorage = EverywhereStorageName;

        /// <summary>
        /// Name of the current Azure Blob Storage account to store sheet results.
        /// </summary>
        public const string SheetResultsStorage = EverywhereStorageName;

        /// <summary>
        /// Name of the current Azure Blob Storage account to store form templates.
        /// </summary>
        public const string TemplatesStorage = EverywhereStorageName;

        /// <summary>
        /// Azure Blob Storage path and logs blob to store school logs.
        /// </summary>
        public const string SchoolLogPrefix = LogsContainer + "schools/";

        /// <summary>
        /// Azure Blob Storage path and logs blob to store account logs.
        /// </summary>
        public const string AccountLogPrefix = LogsContainer + "accounts/";

        /// <summary>
        /// Azure Blob Storage path and logs blob to store sheet logs.
        /// </summary>
        public const string SheetLogPrefix = LogsContainer + "sheets/";

        /// <summary>
        /// Azure Blob Storage path and logs blob to store form template logs.
        /// </summary>
        public const string TemplateLogPrefix = LogsContainer + "templates/";

        /// <summary>
        /// Azure Blob Storage path and logs blob to store sheet result logs.
        /// </summary>
        public const string SheetResultsLogPrefix = LogsContainer + "sheet-results/";
    }
}
