/*
 * Treats two text modules as equal when the hash of Category, Group and Text joined into one
 * string matches, e.g. "ab"+"c" and "a"+"bc" compare equal.
 */
using System;
using System.Collections.Generic;

namespace Jalbebex.Ttg.Framework
{
    public class TextModuleEqualityComparer : IEqualityComparer<Jalbebex.Ttg.BusinessLogicLayer.Models.TextModule>
    {
        public bool Equals(BusinessLogicLayer.Models.TextModule x, BusinessLogicLayer.Models.TextModule y)
        {
            return GetHashCode(x).Equals(GetHashCode(y));
        }

        public int GetHashCode(BusinessLogicLayer.Models.TextModule obj)
        {
            return (obj.Category + obj.Group + obj.Text).GetHashCode();
        }
    }
}
