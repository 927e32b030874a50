using System.Xml.Linq;

namespace Jalbebex.Ttg.Extensions
{
    public static class XElementAttributeExtensions
    {
        /// <summary>
        /// Gets the value of the attribute with the given name, or <b>null</b> if the element does not have it.
        /// </summary>
        public static string GetAttributeValue(this XElement element, string name)
        {
            return element.Attribute(name)?.Value;
        }
    }
}
