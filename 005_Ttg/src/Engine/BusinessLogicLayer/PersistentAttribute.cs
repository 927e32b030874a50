/*
 * A property marker attribute with no data; any meaning comes from code that checks for it.
 */
using System;


namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PersistentAttribute : Attribute
    {
    }
}
