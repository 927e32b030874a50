namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// Describes a foreign key column that references the primary key of another table.
    /// </summary>
    public class ForeignKey
    {
        public ForeignKey(string tableName, string businessObjectName)
        {
            this.TableName = tableName;
            this.BusinessObjectName = businessObjectName;
        }

        /// <summary>
        /// Gets the name of the referenced table.
        /// </summary>
        public string TableName { get; private set; }

        /// <summary>
        /// Gets the name of the referenced business object, which is also the name of the column.
        /// </summary>
        public string BusinessObjectName { get; private set; }
    }
}
