/*
 * Supplies DevExpress spell checker UI strings from an XML resource embedded in the assembly,
 * falling back to the built-in text for any id the XML does not contain. The reported language
 * follows the current UI culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.XtraSpellChecker.Localization;
using System.Xml.Linq;

namespace Jalbebex.Ttg.Views
{
    /// <summary>
    /// Provides a custom XML-SpellCheckerLocalizer for DevEx SpellChecker
    /// </summary>
    public class CustomSpellCheckerLocalizer : SpellCheckerLocalizer
    {
        public override string Language => CultureInfo.CurrentUICulture.Name;

        public override string GetLocalizedString(SpellCheckerStringId id)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Jalbebex.Ttg.Resources.SpellCheckerLocalizer.xml"))
            {
                XDocument xDocument = XDocument.Load(stream);
                if (xDocument.Root != null)
                {
                    string idText = Enum.GetName(typeof(SpellCheckerStringId), id);
                    // Matches SpellCheckerString elements whose id attribute equals the enum
                    // member's name; elements without an id are skipped, and if ids repeat the
                    // first one wins.
                    XElement xElement = xDocument.Root.Elements("SpellCheckerString").FirstOrDefault(e => e.Attribute("id") != null && e.Attribute("id").Value == idText);
                    if (xElement != null) return xElement.Value;
                }
            }
            return base.GetLocalizedString(id);
        }
    }
}
