using System.Xml.Linq;

namespace Jalbebex.Ttg.Engine.Xml
{
    public static class XElementExtensions
    {
        /// <summary>
        /// Gets an attribute of the element at a path of child element names separated by dots.
        /// </summary>
        /// <returns> Returns the attribute, or <b>null</b> if the element or the attribute does not exist. </returns>
        public static XAttribute GetAttribute(this XElement element, string path, string attributeName)
        {
            foreach (var name in path.Split('.'))
            {
                element = element.Element(name);
                if (element == null)
                {
                    return null;
                }
            }

            return element.Attribute(attributeName);
        }
    }
}
