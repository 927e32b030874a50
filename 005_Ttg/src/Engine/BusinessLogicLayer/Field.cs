/*
 * Describes one data column of a table by its name, .NET type, optional length and whether it may
 * hold null; every value is set once in the constructor and cannot change afterwards.
 */
using System;

namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// Describes a data column of a table.
    /// </summary>
    public class Field
    {
        public Field(string name, Type type, int? length, bool allowNull)
        {
            this.Name = name;
            this.Type = type;
            this.Length = length;
            this.AllowNull = allowNull;
        }

        public string Name { get; private set; }

        public Type Type { get; private set; }

        public int? Length { get; private set; }

        public bool AllowNull { get; private set; }
    }
}
