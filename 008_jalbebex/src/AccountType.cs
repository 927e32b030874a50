namespace Jalbebex.Gizmo.Storage
{
    /// <summary>
    /// Defines the access level for a given account.
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// No access level defined. Defaults to <see cref="Blocked"/>.
        /// </summary>
        None = 0,

        /// <summary>
        /// Account is prevented from accessing the application. All requests will be denied.
        /// </summary>
        Blocked = 2,

        /// <summary>
        /// Account is only able to access their own sheets for sending and fiewing.
        /// </summary>
        Limited = 4,

        /// <summary>
        /// Default account level. Account is able to manage their own forms and view sheets sent to any supervisors.
        /// In addition to the <see cref="Limited"/> level.
        /// </summary>
        Standard = 6,

        /// <summary>
        /// Account is able to manage sheets and forms in the entire school, in addition to the <see cref="Standard"/> level.
        /// </summary>
        Extended = 8,

        /// <summary>
        /// Account is able to manage the application configuration, in addition to the <see cref="Extended"/> level.
        /// </summary>
        Administrator = 10,

        /// <summary>
        /// Account is able to manage sheets on other schools, in addition to the <see cref="Administrator"/> level.
        /// </summary>
        SystemOperator = 12
    }
}
