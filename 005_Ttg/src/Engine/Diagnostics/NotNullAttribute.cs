/*
 * Marker attribute with no members or data, applicable to properties, fields, events, methods,
 * parameters and delegates.
 */
using System;

namespace Jalbebex.Ttg.Engine.Diagnostics
{
    [AttributeUsage(
       AttributeTargets.Property |
       AttributeTargets.Field |
       AttributeTargets.Event |
       AttributeTargets.Method |
       AttributeTargets.Parameter |
       AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute
    {
        #region Constructors and Destructors

        public NotNullAttribute()
        {
        }

        #endregion
    }
}
