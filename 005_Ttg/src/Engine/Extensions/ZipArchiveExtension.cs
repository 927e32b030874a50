/*
 * Reads and writes a small XML marker entry, JalbebexArchive.xml, inside a ZipArchive to record
 * the archive's file type and the product and version that wrote it. AddToken builds a document
 * whose root element carries type, application, version and timestamp attributes plus an optional
 * child element, and stores it as a deflate-compressed entry. The shorter overload takes the
 * product name and version from EntryAssembly. GetToken reads the entry back into out parameters
 * and throws FormatException for archives without it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Jalbebex.Ttg.Engine.Compression;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Extensions
{
    public static class ZipArchiveExtension
    {
        public const string JalbebexElementTag = "JalbebexArchive";
        public const string JalbebexFileName = "JalbebexArchive.xml";

        #region Static Methods

        // ReSharper disable MethodOverloadWithOptionalParameter
        public static void AddToken(this ZipArchive archive, string fileType, XElement additionalData = null)
        {
            // fileType must be non-null and non-empty; each failure throws with the generic
            // message and no parameter name.
            Release.Validate<ArgumentNullException>(archive != null);
            Release.Validate<ArgumentNullException>(fileType != null);
            Release.Validate<ArgumentException>(fileType != string.Empty);

            AddToken(archive, EntryAssembly.Product, EntryAssembly.Version, fileType, additionalData);
        }

        public static void AddToken(this ZipArchive archive, string productName, string productVersion, string fileType, XElement additionalData = null)
        {
            Release.Validate<ArgumentNullException>(archive != null);
            Release.Validate<ArgumentNullException>(fileType != null);
            Release.Validate<ArgumentException>(fileType != string.Empty);

            var tokenDocument = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"));

            var jalbebexElement = new XElement(JalbebexElementTag);
            jalbebexElement.SetAttributeValue("type", fileType);
            // SetAttributeValue with a null value writes no attribute, so a null productName or
            // productVersion is left out of the token.
            jalbebexElement.SetAttributeValue("application", productName);
            jalbebexElement.SetAttributeValue("version", productVersion);
            // The timestamp is stored as a tick count; GetToken does not read it back.
            jalbebexElement.SetAttributeValue("timestamp", MyDateTime.Now.Ticks);

            // At most one extra element is stored, which matches GetToken returning only the first
            // child element.
            if (additionalData != null)
                jalbebexElement.Add(additionalData);

            tokenDocument.Add(jalbebexElement);

            var tokenFile = archive.AddFile(JalbebexFileName,
                CompressionMethod.Deflated, DeflateOption.Normal);

            using (Stream tokenStream = tokenFile.GetStream(FileMode.Create, FileAccess.Write))
            {
                tokenDocument.Save(tokenStream);
            }
        }

        public static void GetToken(
            this ZipArchive archive, out string productName, out string productVersion, out string fileType, out XElement additionalData)
        {
            productName = null;
            productVersion = null;
            fileType = null;
            additionalData = null;

            if (!archive.FileExists(JalbebexFileName))
            {
                // Thrown when the marker entry, which AddToken always writes, is absent; the
                // German message says the file is damaged or in an unknown format.
                throw new FormatException("Die Datei ist beschädigt oder hat ein unbekanntes Format.");
            }

            ZipFileInfo tokenFile = archive.GetFile(JalbebexFileName);
            using (Stream tokenStream = tokenFile.GetStream(FileMode.Open, FileAccess.Read))
            {
                // Root is taken as the element written by AddToken; its name is not compared with
                // JalbebexElementTag.
                XElement jalbebexElement = XDocument.Load(tokenStream).Root;

                fileType = jalbebexElement.Attribute("type").Value;
                productName = jalbebexElement.Attribute("application").Value;
                productVersion = jalbebexElement.Attribute("version").Value;

                // Null when the token has no child element.
                additionalData = jalbebexElement.Elements().FirstOrDefault();
            }
        }

        #endregion
    }
}
