using System;

namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// Marks a class as a business object that is stored in the named table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BusinessObjectAttribute : Attribute
    {
        public BusinessObjectAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}
