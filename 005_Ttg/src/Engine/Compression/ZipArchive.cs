/*
 * Wraps the System.IO.Compression archive so callers name entries with backslashes, as in
 * "Ordner\Datei", while the archive stores forward slashes. Names are converted when they go in
 * (ToEntryName) and when they come out (ZipFileInfo.Name). OpenOnFile and OpenOnStream choose the
 * library's archive mode from FileMode, FileAccess and the stream's length. The inner archive
 * never closes the stream itself; Dispose closes it only when the wrapper opened it. Each entry is
 * handed out as a ZipFileInfo that holds the library entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalbebex.Ttg.Engine.Diagnostics;
using Zip = System.IO.Compression;

namespace Jalbebex.Ttg.Engine.Compression
{
    public enum CompressionMethod
    {
        Stored,
        Deflated
    }

    public enum DeflateOption
    {
        None,
        Normal,
        Maximum,
        Fast,
        SuperFast
    }

    /// <summary>
    /// ZIP-Archiv, dessen Einträge mit Namen wie "Ordner\Datei" angesprochen werden.
    /// </summary>
    public sealed class ZipArchive : IDisposable
    {
        private readonly Zip.ZipArchive archive;
        private readonly Stream stream;
        private readonly bool ownsStream;

        private ZipArchive(Stream stream, bool ownsStream, Zip.ZipArchiveMode mode)
        {
            this.stream = stream;
            this.ownsStream = ownsStream;
            // leaveOpen is true, so disposing the inner archive leaves the stream open. Whether
            // the stream is closed is decided by ownsStream in Dispose.
            this.archive = new Zip.ZipArchive(stream, mode, true);
        }

        public IEnumerable<ZipFileInfo> Files
        {
            get { return this.archive.Entries.Select(e => new ZipFileInfo(e)).ToList(); }
        }

        public static ZipArchive OpenOnFile(string path, FileMode mode, FileAccess access, FileShare share, bool streaming)
        {
            Release.Validate<ArgumentNullException>(path != null);

            var fileStream = new FileStream(path, mode, access, share);
            // If choosing the mode or reading the archive throws, for example on a file that is
            // not a ZIP, nothing would own the new FileStream. It is therefore disposed before the
            // exception is rethrown.
            try
            {
                return new ZipArchive(fileStream, true, GetMode(fileStream, mode, access));
            }
            catch
            {
                fileStream.Dispose();
                throw;
            }
        }

        public static ZipArchive OpenOnStream(Stream stream, FileMode mode, FileAccess access, bool streaming)
        {
            Release.Validate<ArgumentNullException>(stream != null);

            // The caller keeps ownership of the stream, and it stays open after Dispose.
            return new ZipArchive(stream, false, GetMode(stream, mode, access));
        }

        public ZipFileInfo AddFile(string name, CompressionMethod compressionMethod, DeflateOption deflateOption)
        {
            Release.Validate<ArgumentNullException>(name != null);

            Zip.CompressionLevel level;
            // Stored ignores the deflate option. Deflated maps Maximum to SmallestSize, Fast and
            // SuperFast to Fastest, and Normal to Optimal.
            if (compressionMethod == CompressionMethod.Stored || deflateOption == DeflateOption.None)
            {
                level = Zip.CompressionLevel.NoCompression;
            }
            else if (deflateOption == DeflateOption.Maximum)
            {
                level = Zip.CompressionLevel.SmallestSize;
            }
            else if (deflateOption == DeflateOption.Fast || deflateOption == DeflateOption.SuperFast)
            {
                level = Zip.CompressionLevel.Fastest;
            }
            else
            {
                level = Zip.CompressionLevel.Optimal;
            }

            // GetEntry is not supported in Create mode. In the other modes, an entry with the same
            // name is deleted first so that the new entry replaces it rather than sitting beside
            // it.
            if (this.archive.Mode != Zip.ZipArchiveMode.Create)
            {
                this.archive.GetEntry(ToEntryName(name))?.Delete();
            }

            return new ZipFileInfo(this.archive.CreateEntry(ToEntryName(name), level));
        }

        public bool FileExists(string name)
        {
            // A null name yields false instead of an exception.
            return name != null && this.archive.GetEntry(ToEntryName(name)) != null;
        }

        public ZipFileInfo GetFile(string name)
        {
            // A null name is reported like a missing entry, with an InvalidOperationException.
            Zip.ZipArchiveEntry entry = name == null ? null : this.archive.GetEntry(ToEntryName(name));
            if (entry == null)
            {
                throw new InvalidOperationException("Die Datei " + name + " ist nicht im Archiv enthalten.");
            }

            return new ZipFileInfo(entry);
        }

        public void DeleteFile(string name)
        {
            this.archive.GetEntry(ToEntryName(name))?.Delete();
        }

        public void Dispose()
        {
            // The archive is disposed first so that it can write its directory into the stream
            // before an owned stream is closed.
            this.archive.Dispose();
            if (this.ownsStream)
            {
                this.stream.Dispose();
            }
        }

        private static string ToEntryName(string name)
        {
            // For example, "Ordner\Datei.txt" becomes "Ordner/Datei.txt".
            return name.Replace('\\', '/');
        }

        private static Zip.ZipArchiveMode GetMode(Stream stream, FileMode mode, FileAccess access)
        {
            // Read-only access always opens in Read mode, whatever the FileMode.
            if (access == FileAccess.Read)
            {
                return Zip.ZipArchiveMode.Read;
            }

            // A new or emptied target is written in Create mode when it is write-only or cannot
            // seek, because Update mode needs reading and seeking. Otherwise it uses Update. For
            // example, OpenOrCreate with ReadWrite on an empty seekable file gives Update.
            if (mode == FileMode.Create || mode == FileMode.CreateNew || mode == FileMode.Truncate || stream.Length == 0)
            {
                return access == FileAccess.Write || !stream.CanSeek ? Zip.ZipArchiveMode.Create : Zip.ZipArchiveMode.Update;
            }

            return Zip.ZipArchiveMode.Update;
        }
    }

    /// <summary>
    /// Ein Eintrag eines <see cref="ZipArchive"/>.
    /// </summary>
    public sealed class ZipFileInfo
    {
        private readonly Zip.ZipArchiveEntry entry;

        internal ZipFileInfo(Zip.ZipArchiveEntry entry)
        {
            this.entry = entry;
        }

        /// <summary>
        /// Der Name im Archiv, Ordner durch "\" getrennt.
        /// </summary>
        public string Name
        {
            // Reverses ToEntryName, so "Ordner/Datei.txt" reads back as "Ordner\Datei.txt".
            get { return this.entry.FullName.Replace('/', '\\'); }
        }

        public long Size
        {
            get { return this.entry.Length; }
        }

        public DateTime LastModFileDateTime
        {
            // The entry's timestamp offset is converted to the local time of this machine.
            get { return this.entry.LastWriteTime.LocalDateTime; }
        }

        public Stream GetStream(FileMode mode, FileAccess access)
        {
            Stream entryStream = this.entry.Open();
            // Create and Truncate clear the existing content when the stream can seek, so a
            // shorter write leaves no old bytes at the end. Other modes return the stream as it
            // was opened.
            if (mode == FileMode.Create || mode == FileMode.Truncate)
            {
                if (entryStream.CanSeek)
                {
                    entryStream.SetLength(0);
                }
            }

            return entryStream;
        }
    }
}
