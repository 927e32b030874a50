namespace Jalbebex.Ttg.Framework
{
    /// <summary>Das Bundesland einer Lizenz.</summary>
    public enum FederalState
    {
    }

    /// <summary>Die Schulform einer Lizenz.</summary>
    public enum SchoolType
    {
    }

    /// <summary>Der Lizenztyp.</summary>
    public enum LicenseType
    {
        /// <summary>
        /// Member order fixes the underlying values: School is 0 and Personal is 1.
        /// </summary>
        School,
        Personal
    }
}
