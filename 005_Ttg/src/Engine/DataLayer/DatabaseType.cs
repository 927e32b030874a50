namespace Jalbebex.Ttg.Engine.DataLayer
{
    /// <summary>
    /// Specifies the kind of a database.
    /// </summary>
    public enum DatabaseType
    {
        Access,
        Access2007,
        MySql
    }
}
