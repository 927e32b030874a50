/*
 * Builds a ZIP whose entry names are encoded in code page 858 using the framework's ZipFile, then
 * reads it with the installer's own ZipArchive. It checks that names, order and contents come back
 * unchanged. The entries cover a name with 'ü', a directory entry, brackets in a name and a hidden
 * file.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace Jalbebex.Deployment.Installer.Tests
{
    public class ZipArchiveTests
    {
        [Fact]
        public void ReadsEntriesWithNamesInCodePage858()
        {
            // The installer registers the provider of code page 858 when it starts.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // A random name in the temp folder; the finally block deletes the file.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            // The encoding argument makes the framework write entry names in code page 858 rather
            // than UTF-8, so the reader must decode them the same way.
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create, Encoding.GetEncoding(858)))
            {
                foreach (var name in new[] { "TLH to Go starten.exe", "TLH to Go starten.exe.config[UseRoaming]", "Vorlagen/", "Vorlagen/Zeugnis für Klasse 5.xml", "Data/desktop.ini" })
                {
                    var entry = archive.CreateEntry(name);
                    if (name == "Data/desktop.ini")
                        entry.ExternalAttributes = (int)FileAttributes.Hidden;
                    // Directory entries, whose names end in '/', get no content.
                    if (!name.EndsWith("/"))
                    {
                        using (var writer = new StreamWriter(entry.Open()))
                            writer.Write("Inhalt von " + name);
                    }
                }
            }

            try
            {
                using (var archive = Compression.ZipArchive.OpenOnFile(path, FileMode.Open, FileAccess.Read, FileShare.Read, false))
                {
                    Assert.Equal(new[] { "TLH to Go starten.exe", "TLH to Go starten.exe.config[UseRoaming]", "Vorlagen/", "Vorlagen/Zeugnis für Klasse 5.xml", "Data/desktop.ini" },
                        archive.Files.Select(f => f.Name));

                    // Directory entries are skipped because they hold no content.
                    foreach (var file in archive.Files.Where(f => !f.Name.EndsWith("/")))
                    {
                        using (var reader = new StreamReader(file.GetStream(FileMode.Open, FileAccess.Read)))
                            Assert.Equal("Inhalt von " + file.Name, reader.ReadToEnd());
                    }
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
