using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg.Engine.Core
{
    /// <summary>
    /// Configuration stored under a "Values" root with one "Value" element per key, carrying "name"
    /// and "typeName" attributes and the value as text.
    /// </summary>
    public class XmlConfiguration: Configuration
    {
        public XmlConfiguration([NotNull]string path)
            : base(path)
        {
            if(!FileSystem.IsValidPath(path))
            {
                throw new PathNotValidException();
            }
        }

        public override void Load()
        {
            // Cleared first, so a missing file, malformed XML or a missing root leaves an empty
            // configuration, not the old values.
            Clear();
            if(!File.Exists(Path)) return;
            XDocument document;
            try
            {
                document = XDocument.Load(Path);
            }
            catch(XmlException)
            {
                return;
            }
            var root = document.Element("Values");
            if(root == null) return;
            var values = root.Elements("Value");
            foreach(var value in values)
            {
                // An entry without a name or type, or whose type cannot be resolved, is skipped,
                // and the rest of the file still loads.
                var nameAttribute = value.Attributes("name").FirstOrDefault();
                if(nameAttribute == null) continue;
                var key = nameAttribute.Value;
                var typeAttribute = value.Attributes("typeName").FirstOrDefault();
                if(typeAttribute == null) continue;
                Type type;
                try
                {
                    type = Type.GetType(typeAttribute.Value, true);
                }
                catch(Exception)
                {
                    continue;
                }

                var text = value.Value;
                // XElement values are stored as raw XML and parsed. Everything else is unescaped
                // and converted.
                if(type != typeof(XElement))
                {
                    text = Xml.Unescape(text);
                    if(text != null)
                    {
                        try
                        {
                            object result = null;
                            // Guid and Color need their own parsing. Everything else, enums
                            // included, goes through Convert.ChangeType.
                            if(type == typeof(Guid))
                            {
                                result = new Guid(text);
                            }

                            if(type.FullName == "System.Windows.Media.Color")
                            {
                                result = ConvertFromColorString(text);
                            }

                            if(result == null)
                            {
                                result = type.BaseType == typeof(Enum) ? Convert.ChangeType(Enum.Parse(type, text), type) : Convert.ChangeType(text, type);
                            }

                            // Invalid cast, format, overflow and argument errors drop only this
                            // entry.
                            this[key] = result;
                        }
                        catch(InvalidCastException)
                        {
                        }
                        catch(FormatException)
                        {
                        }
                        catch(OverflowException)
                        {
                        }
                        catch(ArgumentException)
                        {
                        }
                    }
                }
                else
                {
                    try
                    {
                        var element = XElement.Parse(text);
                        this[key] = element;
                    }
                    catch(XmlException)
                    {
                    }
                }
            }
        }

        // Apart from Load, so that the presentation assembly is loaded only when a colour is read.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ConvertFromColorString(string text)
        {
            return ColorConverter.ConvertFromString(text);
        }

        public override void Save()
        {
            var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            var root = new XElement("Values");
            // Keys are written in sorted order, so the file layout stays stable between saves.
            var keys = GetKeys().OrderBy(k => k);
            foreach(var key in keys)
            {
                var value = this[key];
                // Written through ToString, which must round-trip with the parsing in Load.
                var text = value.ToString();
                if(!(value is XElement))
                {
                    text = Xml.Escape(text);
                }
                Release.Require(text != null, null);
                var element = new XElement("Value") {Value = text};
                var type = value.GetType();
                var typeName = string.Format("{0}, {1}", type, type.Assembly.GetName().Name);
                string assemblyQualifiedName = type.AssemblyQualifiedName;
                Release.Require(assemblyQualifiedName != null, null);
                element.SetAttributeValue("name", key);
                // Types whose full name starts with "Jalbebex" are written as type and assembly
                // name only, without version. All other types use the assembly-qualified name.
                element.SetAttributeValue("typeName", typeName.StartsWith("Jalbebex") ? typeName : assemblyQualifiedName);
                root.Add(element);
            }
            document.Add(root);
            var directoryName = System.IO.Path.GetDirectoryName(Path);
            // Creates the target folder on the first save.
            if(directoryName != null && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            document.Save(Path);
        }
    }
}
