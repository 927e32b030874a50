/*
 * Runs the launcher's Repair against a server folder on disk, reached through a file URI, and a
 * bin folder to check and fix. The server holds a dependency list for each launcher version and a
 * package for each assembly version, which WritePackage builds. Repair compares each listed
 * assembly in bin with the list, fetches and unpacks packages for missing or wrong files, and
 * writes Repair.log into bin. The tests check the counts, the restored bytes, the log lines and
 * the errors passed to the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Jalbebex.Launcher;
using Xunit;

namespace Launcher.Tests
{
    public class RepairTests
    {
        private static readonly Version LauncherVersion = new Version(25, 1, 2, 0);

        private static string NewFolder()
        {
            // A unique temp folder per call, so the server and bin of one test are kept separate.
            string path = Path.Combine(Path.GetTempPath(), "ttg-repair-" + Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// A package as the download server holds it: both lengths, then the gzip data of the file and of its PDB, each xor 0x52.
        /// </summary>
        private static void WritePackage(string path, byte[] assembly, byte[] pdb)
        {
            // Empty data stays empty rather than gaining gzip framing, so its length in the header
            // is 0.
            byte[] Pack(byte[] data)
            {
                if (data.Length == 0)
                    return data;
                var stream = new MemoryStream();
                using (var gzip = new GZipStream(stream, CompressionMode.Compress))
                    gzip.Write(data);
                // Every compressed byte is xored with the same constant 0x52.
                return stream.ToArray().Select(b => (byte)(b ^ 0x52)).ToArray();
            }

            byte[] packedAssembly = Pack(assembly);
            byte[] packedPdb = Pack(pdb);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The layout is a 4-byte length of the packed file and a 4-byte length of the packed
            // PDB, both in BitConverter's machine byte order, then the two data blocks. An
            // assembly without a PDB gives the header N, 0 followed by N bytes.
            File.WriteAllBytes(path, BitConverter.GetBytes(packedAssembly.Length).Concat(BitConverter.GetBytes(packedPdb.Length)).Concat(packedAssembly).Concat(packedPdb).ToArray());
        }

        [Fact]
        public async Task RepairReloadsMissingAndWrongFiles()
        {
            string server = NewFolder();
            string bin = NewFolder();
            // Two real assemblies from the test framework are copied into bin so Repair can read
            // their versions. The first is listed with its actual version, the second with a
            // version it does not have.
            Assembly good = typeof(FactAttribute).Assembly;
            Assembly old = typeof(Assert).Assembly;
            string goodName = good.GetName().Name;
            string oldName = old.GetName().Name;
            File.Copy(good.Location, Path.Combine(bin, goodName + ".dll"));
            File.Copy(old.Location, Path.Combine(bin, oldName + ".dll"));

            string listFolder = Path.Combine(server, "TLH to Go starten", LauncherVersion.ToString());
            Directory.CreateDirectory(listFolder);
            File.WriteAllText(Path.Combine(listFolder, "Dependencies.xml"),
                $@"<Dependencies>
  <Assembly name=""{goodName}"" version=""{good.GetName().Version}"" cultureInfo="""" extension="".dll"" hasPdb=""false"" />
  <Assembly name=""{oldName}"" version=""9.8.7.6"" cultureInfo="""" extension="".dll"" hasPdb=""false"" />
  <Assembly name=""Ttg.resources"" version=""1.2.3.4"" cultureInfo=""de"" extension="".dll"" hasPdb=""true"" />
</Dependencies>");
            byte[] newOld = { 1, 2, 3, 4, 5 };
            byte[] resources = Enumerable.Range(0, 3000).Select(i => (byte)(i % 7)).ToArray();
            byte[] pdb = { 9, 8, 7 };
            // Packages are stored as server/name/version/name.bin, with a culture folder before
            // the file when the list gives one, as for the resources package.
            WritePackage(Path.Combine(server, oldName, "9.8.7.6", oldName + ".bin"), newOld, new byte[0]);
            WritePackage(Path.Combine(server, "Ttg.resources", "1.2.3.4", "de", "Ttg.resources.bin"), resources, pdb);

            var errors = new List<string>();
            // new Uri(server).AbsoluteUri turns the folder into a file URI, and errors.Add
            // collects every reported error.
            var repair = new Repair(bin, new Uri(server).AbsoluteUri, LauncherVersion, errors.Add);
            await repair.RunAsync();

            Assert.Empty(errors);
            // All three listed files are scanned. The wrong version and the missing resources both
            // count as corrupted, and both are corrected.
            Assert.Equal((3, 2, 2, 0), (repair.ScannedFiles, repair.CorruptedFiles, repair.CorrectedFiles, repair.BlockedFiles));
            Assert.True(repair.HasBeenRepairedFully);
            Assert.Equal(newOld, File.ReadAllBytes(Path.Combine(bin, oldName + ".dll")));
            // The missing resources assembly is written into a "de" subfolder of bin, with its PDB
            // beside it because the list marks hasPdb.
            Assert.Equal(resources, File.ReadAllBytes(Path.Combine(bin, "de", "Ttg.resources.dll")));
            Assert.Equal(pdb, File.ReadAllBytes(Path.Combine(bin, "de", "Ttg.resources.pdb")));
            // One log line per listed assembly, in list order: the matching version ends in OK,
            // the wrong version shows BAD VERSION, and the missing file ends in (REPAIRED).
            string[] log = File.ReadAllLines(Path.Combine(bin, "Repair.log"));
            Assert.EndsWith("OK", log[0]);
            Assert.Contains("BAD VERSION", log[1]);
            Assert.EndsWith("(REPAIRED)", log[2]);
        }

        [Fact]
        public async Task MissingListOrPackageIsReported()
        {
            string server = NewFolder();
            string bin = NewFolder();
            var errors = new List<string>();

            var failed = new Repair(bin, new Uri(server).AbsoluteUri, LauncherVersion, errors.Add);
            await failed.RunAsync();
            // With no list on the server, one error is reported, and the run does not state that
            // no repair is needed.
            Assert.Single(errors);
            Assert.False(failed.IsNoRepairRequired);

            string listFolder = Path.Combine(server, "TLH to Go starten", LauncherVersion.ToString());
            Directory.CreateDirectory(listFolder);
            File.WriteAllText(Path.Combine(listFolder, "Dependencies.xml"),
                @"<Dependencies><Assembly name=""Fehlt"" version=""1.0.0.0"" cultureInfo="""" extension="".dll"" hasPdb=""false"" /></Dependencies>");
            // The same errors list is reused, so the second Single below shows that this run
            // reported nothing through the callback.
            var repair = new Repair(bin, new Uri(server).AbsoluteUri, LauncherVersion, errors.Add);
            await repair.RunAsync();

            Assert.Single(errors);
            // A listed assembly missing from both bin and the server counts as corrupted but not
            // corrected, and the log marks it CORRUPT.
            Assert.Equal((1, 0), (repair.CorruptedFiles, repair.CorrectedFiles));
            Assert.False(repair.HasBeenRepairedFully);
            Assert.Contains("CORRUPT", File.ReadAllText(Path.Combine(bin, "Repair.log")));
        }
    }
}
