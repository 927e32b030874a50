/*
 * Compares text modules by their Text alone, treating two nulls as equal and one null as unequal.
 */
using System.Collections.Generic;
using Jalbebex.Ttg.BusinessLogicLayer.Models;



namespace Jalbebex.Ttg.Framework
{
    public class TextModuleTextEqualityComparer : IEqualityComparer<TextModule>
    {
        public bool Equals(TextModule x, TextModule y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }
            return x.Text == y.Text;
        }

        public int GetHashCode(TextModule obj)
        {
            // Hashes the same Text that Equals compares, so equal modules land in the same hash
            // bucket.
            return obj.Text.GetHashCode();
        }
    }
}
