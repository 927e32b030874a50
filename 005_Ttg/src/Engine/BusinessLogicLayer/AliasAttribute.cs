using System;

namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// Gives a property the German name under which users see it (e.g. in column mappings).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AliasAttribute : Attribute
    {
        public AliasAttribute(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }
}
