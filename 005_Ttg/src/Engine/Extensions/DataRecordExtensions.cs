using System;
using System.Data;

namespace Jalbebex.Ttg.Engine.Extensions
{
    /// <summary>
    /// Helper extensions for IDataRecord
    /// </summary>
    public static class DataRecordExtensions
    {
        /// <summary>
        /// Searches for the column, case-insensitive
        /// </summary>
        public static bool HasColumn(this IDataRecord dataRecord, string columnName)
        {
            // An empty record has no fields, so the loop is skipped and the method returns false.
            for (var i = 0; i < dataRecord.FieldCount; i++)
            {
                // Invariant culture with ignore case, so "ID" matches "Id"; the first match ends
                // the search.
                if (dataRecord.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            return false;
        }
    }
}
