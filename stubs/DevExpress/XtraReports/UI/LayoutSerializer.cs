// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): writes and reads a report layout as plain XML
// (report properties, bands, controls, styles, rules, calculated fields, parameters).
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    internal static class LayoutSerializer
    {
        public static void Save(XtraReport report, Stream stream)
        {
            var root = WriteObject(report);
            root.Add(new XElement("Bands", report.Bands.Select(WriteControl)));
            root.Add(new XElement("StyleSheet", report.StyleSheet.Select(WriteObject)));
            root.Add(new XElement("FormattingRuleSheet", report.FormattingRuleSheet.Select(WriteObject)));
            root.Add(new XElement("CalculatedFields", report.CalculatedFields.Select(WriteObject)));
            root.Add(new XElement("Parameters", report.Parameters.Select(WriteObject)));
            var watermark = WriteObject(report.Watermark);
            watermark.Name = "Watermark";
            root.Add(watermark);
            new XDocument(root).Save(stream);
        }

        public static void Load(XtraReport report, Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            ReadProperties(report, root);
            report.Bands.Clear();
            foreach (var element in root.Element("Bands").Elements())
                report.Bands.Add((Band)ReadControl(element));
            Fill(report.StyleSheet, root.Element("StyleSheet"));
            Fill(report.FormattingRuleSheet, root.Element("FormattingRuleSheet"));
            Fill(report.CalculatedFields, root.Element("CalculatedFields"));
            Fill(report.Parameters, root.Element("Parameters"));
            ReadProperties(report.Watermark, root.Element("Watermark"));
        }

        private static void Fill<T>(System.Collections.Generic.ICollection<T> items, XElement element) where T : new()
        {
            items.Clear();
            foreach (var child in element.Elements())
            {
                var item = new T();
                ReadProperties(item, child);
                items.Add(item);
            }
        }

        private static XElement WriteControl(XRControl control)
        {
            var element = WriteObject(control);
            element.Add(control.Controls.Select(WriteControl));
            return element;
        }

        private static XRControl ReadControl(XElement element)
        {
            var typeName = (string)element.Attribute("Type");
            var type = typeName != null ? Type.GetType(typeName, true) : typeof(XRControl).Assembly.GetType(typeof(XRControl).Namespace + "." + element.Name.LocalName, true);
            var control = (XRControl)Activator.CreateInstance(type, true);
            ReadProperties(control, element);
            foreach (var child in element.Elements())
                control.Controls.Add(ReadControl(child));
            return control;
        }

        private static XElement WriteObject(object item)
        {
            var type = item.GetType();
            var element = new XElement(type.Assembly == typeof(XRControl).Assembly ? type.Name : "Control");
            if (type.Assembly != typeof(XRControl).Assembly)
                element.SetAttributeValue("Type", type.AssemblyQualifiedName);
            foreach (var property in Properties(type))
            {
                var value = property.GetValue(item);
                var isTag = property.PropertyType == typeof(object);
                if (value == null || isTag && (value.GetType().Assembly != typeof(object).Assembly || Converter(value.GetType()) == null))
                    continue;
                element.SetAttributeValue(property.Name, ToText(value));
                // A tag that is not text names its type beside it (TagType="System.Int32"), so that it is read back as that type.
                if (isTag && !(value is string))
                    element.SetAttributeValue(property.Name + "Type", value.GetType().FullName);
            }
            return element;
        }

        private static void ReadProperties(object item, XElement element)
        {
            foreach (var property in Properties(item.GetType()))
            {
                var attribute = element.Attribute(property.Name);
                // A tag without a type is text, as in the shipped templates (Tag="4").
                var type = property.PropertyType == typeof(object) ? Type.GetType((string)element.Attribute(property.Name + "Type") ?? "System.String", true) : property.PropertyType;
                if (attribute != null)
                    property.SetValue(item, FromText(attribute.Value, type));
            }
        }

        // Public properties that can be written, less the int twins of the float sizes; of the object-typed ones only the tag.
        private static PropertyInfo[] Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .Where(p => type.GetProperty(p.Name + "F") == null)
                .Where(p => p.PropertyType == typeof(PaddingInfo) || p.Name == "Tag" || Converter(p.PropertyType) != null)
                .ToArray();
        }

        private static TypeConverter Converter(Type type)
        {
            var converter = TypeDescriptor.GetConverter(type);
            return converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)) ? converter : null;
        }

        private static string ToText(object value)
        {
            if (value is PaddingInfo)
            {
                var padding = (PaddingInfo)value;
                return string.Join(",", padding.Left, padding.Right, padding.Top, padding.Bottom);
            }
            return Converter(value.GetType()).ConvertToInvariantString(value);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(PaddingInfo))
            {
                var parts = text.Split(',').Select(part => int.Parse(part, CultureInfo.InvariantCulture)).ToArray();
                return new PaddingInfo(parts[0], parts[1], parts[2], parts[3]);
            }
            return Converter(type).ConvertFromInvariantString(text);
        }
    }
}
