using System;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Extensions
{
    public static class SchoolClassExtensions
    {
        /// <summary>
        /// Gets the class year in the range of the stored grades (0 to 13).
        /// </summary>
        public static int GetClassYear(this SchoolClass schoolClass)
        {
            return Math.Max(0, Math.Min(13, schoolClass.ClassYear.GetValueOrDefault()));
        }

        /// <summary>
        /// Gets the term the class is in: 1 in the term of its last promotion, 2 after it.
        /// </summary>
        public static int GetClassTerm(this SchoolClass schoolClass)
        {
            return SchoolTimestamp.Current > schoolClass.GetLastPromotion() ? 2 : 1;
        }

        /// <summary>
        /// Gets the school year and term of the last promotion of the class.
        /// </summary>
        public static SchoolTimestamp GetLastPromotion(this SchoolClass schoolClass)
        {
            return new SchoolTimestamp(schoolClass.LastPromotion.GetValueOrDefault());
        }
    }
}
