/*
 * A property attribute holding one integer, set at construction and read back through Value.
 */
using System;


namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class LengthAttribute : Attribute
    {
        public LengthAttribute(int value)
        {
            this.Value = value;
        }
        
        public int Value { get; private set; }
    }
}
