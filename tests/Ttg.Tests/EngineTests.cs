/*
 * Tests of engine services: typed values in XmlConfiguration and AppConfig, argument validation,
 * path checks and a percentage helper. XmlConfiguration writes each value with its type, so Load
 * returns ints, strings, Guids, booleans, enums and XML elements as their own types. It skips an
 * enum value it can no longer read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.Scripting;
using Xunit;

namespace Jalbebex.Ttg.Tests
{
    [Collection("Database")]
    public class EngineTests
    {
        [Fact]
        public void XmlConfiguration_SavesAndLoadsTypedValues()
        {
            // The folder named by a new Guid does not exist yet, so Save has to create it.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "AppConfig.xml");
            var id = Guid.NewGuid();
            var configuration = new XmlConfiguration(path);
            configuration["Number"] = 42;
            // The text holds characters that are special in XML, to check that they are escaped
            // and read back unchanged.
            configuration["Text"] = "Klasse <5a> & \"5b\"";
            configuration["Id"] = id;
            configuration["IsEnabled"] = true;
            configuration["Mode"] = ImportMode.Full;
            // An XElement is stored as nested XML and read back as an XElement.
            configuration["Element"] = new XElement("Columns", new XElement("Column", "Nachname"));
            configuration.Save();

            var loaded = new XmlConfiguration(path);
            loaded.Load();

            Assert.Equal(42, loaded["Number"]);
            Assert.Equal("Klasse <5a> & \"5b\"", loaded["Text"]);
            Assert.Equal(id, loaded["Id"]);
            Assert.Equal(true, loaded["IsEnabled"]);
            Assert.Equal(ImportMode.Full, loaded["Mode"]);
            Assert.Equal("Nachname", ((XElement)loaded["Element"]).Value);
            // Enum values are written with their assembly-qualified type name.
            Assert.Contains("typeName=\"Jalbebex.Ttg.Data.ImportMode, Ttg\"", File.ReadAllText(path));

            // An enum name that no longer exists is skipped, and the values after it are still read.
            File.WriteAllText(path, File.ReadAllText(path).Replace(">Full<", ">Gelöscht<"));
            // A new instance reads the edited file from scratch.
            loaded = new XmlConfiguration(path);
            loaded.Load();
            Assert.Null(loaded["Mode"]);
            Assert.Equal("Nachname", ((XElement)loaded["Element"]).Value);
        }

        [Fact]
        public void AppConfig_KeepsValuesInTheDataFolder()
        {
            // SetValue and RemoveKey change only the values in memory; Save writes the file and
            // Load reads it back, so the removed key returns with 7.
            AppConfig.SetValue("EngineTests.Value", 7);
            AppConfig.Save();
            AppConfig.RemoveKey("EngineTests.Value");
            Assert.Null(AppConfig.GetValue("EngineTests.Value"));

            AppConfig.Load();

            Assert.Equal(7, AppConfig.GetValue("EngineTests.Value"));
            Assert.True(File.Exists(Path.Combine(Folder.DynamicData, "AppConfig.xml")));
        }

        [Fact]
        public void Validate_ThrowsTheRequestedExceptionWithItsParameterName()
        {
            // Validate throws the requested type when its condition is false and passes the given
            // name as ParamName; with no name, as for InvalidEnumArgumentException, only the type
            // is checked.
            var nullException = Assert.Throws<ArgumentNullException>(() => Release.Validate<ArgumentNullException>(false, "student"));
            Assert.Equal("student", nullException.ParamName);

            var rangeException = Assert.Throws<ArgumentOutOfRangeException>(() => Release.Validate<ArgumentOutOfRangeException>(false, "term"));
            Assert.Equal("term", rangeException.ParamName);

            Assert.Throws<InvalidEnumArgumentException>(() => Release.Validate<InvalidEnumArgumentException>(false));
        }

        [Fact]
        public void IsValidPath_RejectsEmptyAndColons()
        {
            // A blank name and a colon inside a file name are rejected, and the XmlConfiguration
            // constructor throws PathNotValidException for an empty path.
            Assert.True(FileSystem.IsValidPath(Path.Combine(Path.GetTempPath(), "AppConfig.xml")));
            Assert.False(FileSystem.IsValidPath(" "));
            Assert.False(FileSystem.IsValidPath("/tmp/Klasse:5a.xml"));
            Assert.Throws<PathNotValidException>(() => new XmlConfiguration(string.Empty));
        }

        [Fact]
        public void ValuePercentage_OfNoRowsIsZero()
        {
            var rows = new List<Dictionary<string, string>>
            {
                new Dictionary<string, string> { { "Note", "1" } },
                new Dictionary<string, string> { { "Note", "2" } },
            };

            // One of two rows has Note "1", giving 50.0; with no rows the result is 0.0 instead of
            // a division by zero.
            Assert.Equal(50.0m, Functions.GetValuePercentage(rows, "Note", "1"));
            Assert.Equal(0.0m, Functions.GetValuePercentage(rows.Take(0), "Note", "1"));
        }
    }
}
