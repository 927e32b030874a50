/*
 * Checks the installed program files against a list that the download server publishes for the
 * launcher version, and replaces missing or wrong files. RunAsync drives the work.
 * RepairFilesAsync downloads and parses the XML list. For each Assembly element, it checks that
 * the file exists, that its PDB exists when one is expected, and that its assembly version
 * matches. For a corrupt file, it downloads a packed replacement and unpacks it with DecodeBin.
 * Progress and outcome are exposed as properties whose setters also raise PropertyChanged for the
 * derived flags that read them. Cancel only sets a token checked before each file, and a text log
 * is written at the end.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Jalbebex.Launcher
{
    /// <summary>
    /// Prüft die Dateien im Ordner Bin gegen die Liste des Download-Servers und lädt fehlende oder falsche Dateien neu.
    /// </summary>
    public sealed class Repair : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once per instance and never reset, so a second RunAsync after Cancel stops
        /// before the first file.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;
        private bool isRunning;
        private bool isCancelling;
        private bool isCanceled;
        private bool isDone;
        private int scannedFiles;
        private int blockedFiles;
        private int corruptedFiles;
        private int correctedFiles;
        private string currentAssembly;
        /// <summary>
        /// Starts at 1 rather than 0 until RepairFilesAsync sets it to the number of listed files,
        /// so it is nonzero before the list is read.
        /// </summary>
        private int totalFiles = 1;

        public event PropertyChangedEventHandler PropertyChanged;

        private readonly string binDirectory;
        private readonly string baseServiceUrl;
        private readonly Version launcherVersion;
        private readonly Action<string> showError;

        /// <param name="binDirectory">Der Ordner Bin der Installation.</param>
        /// <param name="baseServiceUrl">Die Adresse des Download-Servers (Einstellung RepairServiceUrl).</param>
        /// <param name="launcherVersion">Die Version des Launchers, zu der die Liste der Dateien gehört.</param>
        /// <param name="showError">Zeigt eine Fehlermeldung an.</param>
        public Repair(string binDirectory, string baseServiceUrl, Version launcherVersion, Action<string> showError)
        {
            this.binDirectory = binDirectory;
            this.baseServiceUrl = baseServiceUrl;
            this.launcherVersion = launcherVersion;
            this.showError = showError;
            cancellationTokenSource = new CancellationTokenSource();
        }

        public bool IsRunning
        {
            get
            {
                return isRunning;
            }

            set
            {
                if (isRunning == value)
                    return;
                isRunning = value;
                RaisePropertyChanged(nameof(IsRunning));
            }
        }

        public bool IsCancelling
        {
            get
            {
                return isCancelling;
            }

            set
            {
                if (isCancelling == value)
                    return;
                isCancelling = value;
                RaisePropertyChanged(nameof(IsCancelling));
            }
        }

        public bool IsCanceled
        {
            get
            {
                return isCanceled;
            }

            set
            {
                if (isCanceled == value)
                    return;
                isCanceled = value;
                RaisePropertyChanged(nameof(IsCanceled));
                // IsNoRepairRequired reads IsCanceled, so its change is raised too.
                RaisePropertyChanged(nameof(IsNoRepairRequired));
            }
        }

        public bool IsDone
        {
            get
            {
                return isDone;
            }

            set
            {
                if (isDone == value)
                    return;
                isDone = value;
                RaisePropertyChanged(nameof(IsDone));
                // Each derived flag returns false until IsDone is true, so all four are re-raised
                // when IsDone changes.
                RaisePropertyChanged(nameof(HasBlockedFiles));
                RaisePropertyChanged(nameof(HasBeenRepairedPartly));
                RaisePropertyChanged(nameof(HasBeenRepairedFully));
                RaisePropertyChanged(nameof(IsNoRepairRequired));
            }
        }

        public int TotalFiles
        {
            get
            {
                return totalFiles;
            }

            set
            {
                if (totalFiles == value)
                    return;
                totalFiles = value;
                RaisePropertyChanged(nameof(TotalFiles));
            }
        }

        public int ScannedFiles
        {
            get
            {
                return scannedFiles;
            }

            set
            {
                if (scannedFiles == value)
                    return;
                scannedFiles = value;
                RaisePropertyChanged(nameof(ScannedFiles));
            }
        }

        public int BlockedFiles
        {
            get
            {
                return blockedFiles;
            }

            set
            {
                if (blockedFiles == value)
                    return;
                blockedFiles = value;
                RaisePropertyChanged(nameof(BlockedFiles));
                RaisePropertyChanged(nameof(HasBlockedFiles));
                RaisePropertyChanged(nameof(IsNoRepairRequired));
            }
        }

        public int CorruptedFiles
        {
            get
            {
                return corruptedFiles;
            }

            set
            {
                if (corruptedFiles == value)
                    return;
                corruptedFiles = value;
                RaisePropertyChanged(nameof(CorruptedFiles));
                RaisePropertyChanged(nameof(IsNoRepairRequired));
            }
        }

        public int CorrectedFiles
        {
            get
            {
                return correctedFiles;
            }

            set
            {
                if (correctedFiles == value)
                    return;
                correctedFiles = value;
                RaisePropertyChanged(nameof(CorrectedFiles));
                RaisePropertyChanged(nameof(HasBeenRepairedPartly));
                RaisePropertyChanged(nameof(HasBeenRepairedFully));
            }
        }

        public bool HasBeenRepairedPartly
        {
            get
            {
                if (IsDone)
                    return CorrectedFiles > 0 && CorrectedFiles < CorruptedFiles;
                return false;
            }
        }

        public bool HasBeenRepairedFully
        {
            get
            {
                if (IsDone)
                    return CorrectedFiles > 0 && CorrectedFiles == CorruptedFiles;
                return false;
            }
        }

        public bool IsNoRepairRequired
        {
            get
            {
                // True only after a run that was not cancelled, found nothing blocked or corrupt
                // and corrected nothing; a single blocked file makes it false even with zero
                // corrupt files.
                if (IsDone && !IsCanceled && BlockedFiles == 0 && CorrectedFiles == 0)
                    return CorruptedFiles == 0;
                return false;
            }
        }

        public bool HasBlockedFiles
        {
            get
            {
                if (IsDone)
                    return BlockedFiles > 0;
                return false;
            }
        }

        public string CurrentAssembly
        {
            get
            {
                return currentAssembly;
            }

            set
            {
                if (currentAssembly == value)
                    return;
                currentAssembly = value;
                RaisePropertyChanged(nameof(CurrentAssembly));
            }
        }

        public async Task RunAsync()
        {
            IsRunning = true;
            // When RepairFilesAsync returns early after a failed download or parse, it has only
            // set IsCanceled, so IsDone is set here for every normal return.
            await RepairFilesAsync();
            IsDone = true;
            IsRunning = false;
        }

        public void Cancel()
        {
            IsCancelling = true;
            // The loop sees the request only between files, so the file in progress is still
            // checked and, if needed, downloaded.
            cancellationTokenSource.Cancel();
        }

        private async Task RepairFilesAsync()
        {
            string dependenciesFileContent;
            try
            {
                dependenciesFileContent = await DownloadListFileAsync();
            }
            catch
            {
                // A failure to fetch the list ends the run as cancelled, without touching any file
                // or writing the log.
                showError("Die Reparatur konnte nicht durchgeführt werden. Bitte überprüfen Sie Ihre Internetverbindung und versuchen Sie es anschließend erneut.");
                IsCanceled = true;
                return;
            }

            XDocument xTree;
            try
            {
                xTree = XDocument.Parse(dependenciesFileContent);
            }
            catch
            {
                // A list that cannot be parsed ends the run the same way.
                showError("Die Reparatur konnte nicht durchgeführt werden. Bitte wenden Sie sich an den Support.");
                IsCanceled = true;
                return;
            }

            // Each Assembly element supplies name, version, cultureInfo, extension and hasPdb
            // attributes, and TotalFiles becomes their count.
            XElement[] assemblyElements = xTree.Root.Elements("Assembly").ToArray();
            TotalFiles = assemblyElements.Length;
            StringBuilder log = new StringBuilder();
            foreach (XElement assemblyElement in assemblyElements)
            {
                // Checked before each file; breaking out still reaches the final steps, so the log
                // of the files handled so far is written.
                if (cancellationTokenSource.Token.IsCancellationRequested)
                {
                    IsCanceled = true;
                    break;
                }

                string name = assemblyElement.Attribute("name").Value;
                Version version = new Version(assemblyElement.Attribute("version").Value);
                string cultureInfo = assemblyElement.Attribute("cultureInfo").Value;
                // Files with a culture live in a subfolder of that name below binDirectory, for
                // example a de folder.
                string assemblyDirectory = string.IsNullOrWhiteSpace(cultureInfo) ? binDirectory : Path.Combine(binDirectory, cultureInfo);
                log.Append(name);
                log.Append(" (");
                log.Append(version);
                if (!string.IsNullOrWhiteSpace(cultureInfo))
                {
                    log.Append(", ");
                    log.Append(cultureInfo);
                }

                log.Append(") - ");

                // For name X with extension .dll and culture de, assemblyPath is
                // binDirectory\de\X.dll and pdbPath is binDirectory\de\X.pdb.
                string assemblyPath = Path.Combine(assemblyDirectory, name + assemblyElement.Attribute("extension").Value);
                string pdbPath = Path.ChangeExtension(assemblyPath, ".pdb");
                CurrentAssembly = Path.GetFileNameWithoutExtension(assemblyPath);
                bool isCorrupt = !File.Exists(assemblyPath);
                // A hasPdb value that does not parse counts as false, so only a value parsing as
                // true makes a missing PDB a reason to repair.
                if (bool.TryParse(assemblyElement.Attribute("hasPdb").Value, out var hasPdb) && hasPdb && !File.Exists(pdbPath))
                    isCorrupt = true;
                if (!isCorrupt)
                {
                    try
                    {
                        // The assembly version is read on a pool thread, but it is awaited before
                        // the next step, so the log entries stay in order.
                        await Task.Run(() =>
                        {
                            Version actualVersion = AssemblyName.GetAssemblyName(assemblyPath).Version;
                            // The version read from the file must equal the listed version
                            // exactly.
                            if (actualVersion != version)
                            {
                                log.Append("BAD VERSION - " + actualVersion + " - ");
                                isCorrupt = true;
                            }
                            else
                            {
                                log.Append("OK");
                            }
                        });
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        log.Append("BLOCKED (");
                        log.Append(ex.GetType().Name);
                        log.Append(": ");
                        log.Append(ex.Message);
                        if (ex.InnerException != null)
                        {
                            log.Append(" -> ");
                            log.Append(ex.InnerException.GetType().Name);
                            log.Append(": ");
                            log.Append(ex.InnerException.Message);
                        }

                        log.Append(")");
                        int num1 = BlockedFiles;
                        BlockedFiles = num1 + 1;
                    }
                    catch
                    {
                        // Any other failure, such as a file that is not a valid assembly, marks
                        // the file corrupt.
                        isCorrupt = true;
                    }
                }

                if (isCorrupt)
                {
                    log.Append("CORRUPT ");
                    int num1 = CorruptedFiles;
                    // CorruptedFiles counts every corrupt file, whether or not the download below
                    // succeeds.
                    CorruptedFiles = num1 + 1;
                    try
                    {
                        byte[] binData = await DownloadBinAsync(name, cultureInfo, version.ToString());
                        var (assemblyBytes, pdbBytes) = DecodeBin(binData);
                        Directory.CreateDirectory(assemblyDirectory);
                        File.WriteAllBytes(assemblyPath, assemblyBytes);
                        // An empty PDB part leaves any existing PDB file as it is.
                        if (pdbBytes.Length != 0)
                            File.WriteAllBytes(pdbPath, pdbBytes);
                        int num2 = CorrectedFiles;
                        // Only a fully written replacement counts as corrected; a failed download
                        // or decode is just logged, which leaves CorrectedFiles below
                        // CorruptedFiles.
                        CorrectedFiles = num2 + 1;
                        log.Append("(REPAIRED)");
                    }
                    catch (Exception ex)
                    {
                        log.Append("(");
                        log.Append(ex.GetType().Name);
                        log.Append(": ");
                        log.Append(ex.Message);
                        if (ex.InnerException != null)
                        {
                            log.Append(" -> ");
                            log.Append(ex.InnerException.GetType().Name);
                            log.Append(": ");
                            log.Append(ex.InnerException.Message);
                        }

                        log.Append(")");
                    }
                }

                int num3 = ScannedFiles;
                // Counted for every file, including blocked ones and failed repairs.
                ScannedFiles = num3 + 1;
                log.AppendLine();
            }

            // This status text is replaced by null right after IsDone is set.
            CurrentAssembly = "Der Vorgang wird abgeschlossen";
            IsCancelling = false;
            IsDone = true;
            CurrentAssembly = null;
            // Overwrites any earlier Repair.log in binDirectory, with one line per checked file.
            File.WriteAllText(Path.Combine(binDirectory, "Repair.log"), log.ToString());
        }

        private static (byte[] Assembly, byte[] Pdb) DecodeBin(byte[] binData)
        {
            // The package starts with two 4-byte integers in the machine's byte order: the length
            // of the assembly part and the length of the PDB part, which follow directly after
            // them. With lengths 100 and 0, the assembly part is bytes 8 to 107 and the PDB part
            // is empty.
            int int32_1 = BitConverter.ToInt32(binData, 0);
            int int32_2 = BitConverter.ToInt32(binData, 4);
            byte[] compressedData1 = SubArray(binData, 8, int32_1);
            // A length larger than the remaining data makes Array.Copy throw, and the caller's
            // catch logs that for the file.
            byte[] compressedData2 = SubArray(binData, 8 + int32_1, int32_2);
            // Each part is XORed in place with a single fixed byte and then gzip-decompressed;
            // SubArray made copies, so binData itself is unchanged.
            XorByteArray(compressedData1);
            XorByteArray(compressedData2);
            byte[] assemblyBytes;
            try
            {
                assemblyBytes = DecompressByteArray(compressedData1);
            }
            catch (Exception ex)
            {
                // Decompression errors are rethrown as InvalidDataException, which the repair loop
                // logs for that file.
                throw new InvalidDataException("Cannot decompress assembly data.", ex);
            }

            // An empty PDB part yields an empty array, which the caller treats as no PDB to write.
            var pdbBytes = new byte[0];
            if (compressedData2.Length != 0)
            {
                try
                {
                    pdbBytes = DecompressByteArray(compressedData2);
                }
                catch (Exception ex)
                {
                    throw new InvalidDataException("Cannot decompress PDB data.", ex);
                }
            }

            return (assemblyBytes, pdbBytes);
        }

        private static byte[] DecompressByteArray(byte[] compressedData)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var memoryStream2 = new MemoryStream(compressedData))
                {
                    using (var gzipStream = new GZipStream(memoryStream2, CompressionMode.Decompress))
                    {
                        var buffer = new byte[1024];
                        int read;
                        // Copies in 1024-byte chunks until Read returns 0 at the end of the gzip
                        // stream.
                        while ((read = gzipStream.Read(buffer, 0, buffer.Length)) > 0)
                            memoryStream.Write(buffer, 0, read);
                    }
                }

                return memoryStream.ToArray();
            }
        }

        private static void XorByteArray(byte[] data)
        {
            for (int i = 0; i < data.Length; ++i)
                data[i] ^= 0x52;
        }

        private async Task<string> DownloadListFileAsync()
        {
            // The list address is made of the base address, a fixed folder, the launcher version
            // and Dependencies.xml, so each launcher version reads its own list.
            string url = $"{baseServiceUrl}/TLH to Go starten/{launcherVersion}/Dependencies.xml";
            using (var client = new System.Net.WebClient())
            {
                var res = await client.DownloadStringTaskAsync(new Uri(url));
                return res;
            }
        }

        private async Task<byte[]> DownloadBinAsync(string name, string cultureInfo, string version)
        {
            string url = string.IsNullOrWhiteSpace(cultureInfo) ? $"{baseServiceUrl}/{name}/{version}/{name}.bin" : $"{baseServiceUrl}/{name}/{version}/{cultureInfo}/{name}.bin";
            using (var client = new System.Net.WebClient())
            {
                return await client.DownloadDataTaskAsync(new Uri(url));
            }
        }

        private static T[] SubArray<T>(T[] array, int startIndex, int length)
        {
            var destinationArray = new T[length];
            Array.Copy(array, startIndex, destinationArray, 0, length);
            return destinationArray;
        }

        /// <summary>
        /// Every caller in this class passes the name explicitly with nameof, and CallerMemberName
        /// only applies when the name is omitted.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
