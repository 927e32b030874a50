using Jalbebex.Ttg.Engine.Diagnostics;
namespace Jalbebex.Ttg.Engine.DataLayer
{
    /// <summary>
    /// Represents a column in a result set returned by the <see cref="DatabaseImport"/> class.
    /// </summary>
    /// <seealso cref="DatabaseImport"/>
    public sealed class DatabaseField
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseField"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldSize">Maximum size of the field.</param>
        /// <param name="value">Value of the field.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="fieldName"/> is null.</exception>
        public DatabaseField([NotNull]string fieldName, int fieldSize, object value)
        {
            // Only the name is checked. The value may be null, and DatabaseImport passes null for
            // database NULLs.
            Release.Validate<System.ArgumentNullException>(fieldName != null);
            this.FieldName = fieldName;
            // No range check is made. DatabaseImport fills this from the ColumnSize column of the
            // reader's schema table.
            this.FieldSize = fieldSize;
            this.Value = value;
        }

        /// <summary>
        /// Gets the name of the column.
        /// </summary>
        /// <value>
        /// The name of the column.
        /// </value>
        public string FieldName { get; private set; }

        /// <summary>
        /// Gets the maximum size of the column in bytes.
        /// </summary>
        /// <value>
        /// The maximum size of the column in bytes.
        /// </value>
        public int FieldSize { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public object Value { get; private set; }

    }
}
