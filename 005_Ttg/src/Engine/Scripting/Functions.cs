using System.Collections;
using System.Linq;

namespace Jalbebex.Ttg.Engine.Scripting
{
    public static class Functions
    {
        #region Methoden

        /// <summary>
        /// Yields the number of values of a field in a collection of rows, that match with one of the specified values.
        /// </summary>
        /// <param name="rows">Collection of source rows.</param>
        /// <param name="fieldName">Fieldname of a row to get a value from.</param>
        /// <param name="values">Expected values of the field.</param>
        public static int GetValueCount(IEnumerable rows, string fieldName, params string[] values)
        {
            var result = 0;

            // Rows are bound at run time and must support an indexer by field name; each value is
            // compared against the given strings.
            foreach (dynamic row in rows)
                if (Enumerable.Contains(values, row[fieldName]))
                    result += 1;

            // No rows or no values give 0.
            return result;
        }

        /// <summary>
        /// Yields the percentage of values related to rows of a field in a collection of rows.
        /// </summary>
        /// <param name="rows">Collection of source rows.</param>
        /// <param name="fieldName">Fieldname of a row to get a value from.</param>
        /// <param name="values">Expected values of the field.</param>
        public static decimal GetValuePercentage(IEnumerable rows, string fieldName, params string[] values)
        {
            var count = 0;
            decimal all = 0.0m;

            foreach (dynamic row in rows)
            {
                if (Enumerable.Contains(values, row[fieldName]))
                    count += 1;

                all += 1;
            }

            // With no rows, this returns 0 instead of dividing by zero.
            if (all == 0.0m)
                return 0.0m;

            // Rounds to two places, midpoints away from zero: 1 of 3 gives 33.33, 2 of 3 gives
            // 66.67, and 1 of 800 (0.125) gives 0.13.
            return System.Math.Round((decimal) count*100.0m/all, 2, System.MidpointRounding.AwayFromZero);
        }

        #endregion
    }
}
