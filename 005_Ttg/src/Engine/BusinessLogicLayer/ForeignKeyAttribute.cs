/*
 * A property attribute recording the business object type a property refers to, validated when the
 * attribute is constructed.
 */
using System;
using Jalbebex.Ttg.Engine.Diagnostics;


namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type businessObjectType)
        {
            Release.Validate<ArgumentNullException>(businessObjectType != null, null);
            // Only the immediate base type is checked, so a type that reaches BusinessObject
            // through an intermediate class is rejected.
            Release.Validate<ArgumentException>(businessObjectType.BaseType == typeof(BusinessObject), null);
            
            this.BusinessObjectType = businessObjectType;
        }

        public Type BusinessObjectType { get; private set; }
    }
}
