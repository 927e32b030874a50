/*
 * Exposes facts about the process's entry assembly: its file location, name version, and product,
 * title and informational-version attributes. Every property queries reflection again on each
 * access. The attribute-based ones take the first match, so an assembly without that attribute
 * makes them throw.
 */
using System;
using System.Reflection;

namespace Jalbebex.Ttg.Engine.Core
{
    public static class EntryAssembly
    {
        public static string Location
        {
            get { return Assembly.GetEntryAssembly().Location; }
        }

        public static string Product
        {
            // Indexing [0] on an empty attribute array throws IndexOutOfRangeException.
            get { return ((AssemblyProductAttribute)Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), true)[0]).Product; }
        }

        public static string Title
        {
            get { return ((AssemblyTitleAttribute)Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), true)[0]).Title; }
        }

        public static string Version
        {
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        public static Version CurrentVersion
        {
            get { return Assembly.GetEntryAssembly().GetName().Version; }
        }

        public static string InformationalVersion
        {
            get { return ((AssemblyInformationalVersionAttribute)Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true)[0]).InformationalVersion; }
        }
    }
}
